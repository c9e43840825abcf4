/// <summary>
/// A transform's local scale, position and rotation kept together (VALVORIADefault.SetTransform
/// captures them before reparenting).
/// </summary>
public class wd<TScale, TPosition, TRotation>
{
	public TScale localScale;
	public TPosition localPosition;
	public TRotation localRotation;

	public wd(TScale localScale, TPosition localPosition, TRotation localRotation)
	{
		this.localScale = localScale;
		this.localPosition = localPosition;
		this.localRotation = localRotation;
	}
}
