public abstract class IActionsOfVALVORIA{
	//decorator add action on load prefab;
	public ILoadPrefabsDecorator VALVORIA;
	public abstract void PreAction ();

	public abstract void PostAction ();

	public abstract void OnLoad ();

	public abstract void setLLState();


	protected IActionsOfVALVORIA ()
	{

	}
	/// <summary>
	/// Each action keeps one decorator; calling again replaces it.
	/// </summary>
	public void setVALVORIA(ILoadPrefabsDecorator c)
	{
		VALVORIA = c;
	}
	public IActionsOfVALVORIA clone (  )
	{
		// MemberwiseClone copies fields shallowly, so the copy shares the same VALVORIA reference.
		return  MemberwiseClone() as IActionsOfVALVORIA;
	}
}
