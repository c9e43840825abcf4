/*
 * Lays this object's direct children out in a single row or column, spaced CellSize apart. The
 * children are ordered by name or by their current position first. CachePanel reads the movement
 * setting into mHorizontal, so it runs before each sort. Centering shifts the row so its middle
 * sits at the parent's origin.
 */
using UnityEngine; 

public class BRINENEX_IntervalsPlacement : MonoBehaviour {
	//------------------------------//
	// enum
	//------------------------------//
	public enum Movement {
		Horizontal,
		Vertical,
	}
	
	//------------------------------//
	// パブリックメンバ
	//------------------------------//
	public int	CellSize = 100;
	public bool	Centering = true;
	public BRINENEX_IntervalsPlacement.Movement movement;
	
	//------------------------------//
	// プライベートメンバ
	//------------------------------//
	
	private Transform mTrans;
	private BetterList<Transform> mChildren = new BetterList<Transform>();
	bool mHorizontal;
	Vector2 scale;

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}
	
	public static int SortHorizontal (Transform a, Transform b)
	{
		return a.localPosition.x.CompareTo(b.localPosition.x);
	}
	public static int SortVertical (Transform a, Transform b)
	{
		// Compares b before a, so higher children come first, giving a top-to-bottom order.
		return b.localPosition.y.CompareTo(a.localPosition.y);
	}

	[ContextMenu("Sort Based on Scroll Movement")]
	public void SortBasedOnScrollMovement ()
	{
		// CachePanel always returns true, so this guard never stops the sort.
		if (!CachePanel()) return;
		mChildren.Clear();
		for (int i = 0; i < mTrans.childCount; ++i)
			mChildren.Add(mTrans.GetChild(i));
		
		if (mHorizontal)
		{
			mChildren.Sort(SortHorizontal);
		}
		else
		{
			mChildren.Sort(SortVertical);
		}
		ResetChildPositions();
	}
	
	/// <summary>
	/// Elements will be sorted alphabetically by name.
	/// </summary>
	
	[ContextMenu("Sort Alphabetically")]
	public void SortAlphabetically ()
	{
		if (!CachePanel()) return;
		mChildren.Clear();
		for (int i = 0; i < mTrans.childCount; ++i)
			mChildren.Add(mTrans.GetChild(i));
		
		mChildren.Sort(SortByName);
		ResetChildPositions();
	}

	
	/// <summary>
	/// Sets mHorizontal and the scale axis from movement; any other enum value leaves them
	/// unchanged.
	/// </summary>
	protected bool CachePanel ()
	{
		switch (movement)
		{
		case Movement.Horizontal:
			scale.x = 1f;
			scale.y = 0f;
			mHorizontal = true;
			break;
		case Movement.Vertical:
			scale.x = 0f;
			scale.y = 1f;
			mHorizontal = false;
			break;
		}

		mTrans = transform;
		return true;
	}

	void Awake()
	{
		CachePanel();
	}
	
	void Start()
	{
		// The children are sorted by name on start, whatever the movement setting is.
		SortAlphabetically();		
	}

	void Update () {
	}
	
	void ResetChildPositions()
	{	

		float mid = 0f;
		if(Centering) {
			// With CellSize 100 and three children, mid is 100. Vertical positions become y = 100,
			// 0 and -100; horizontal ones become x = -100, 0 and 100.
			mid = CellSize * (mChildren.size - 1);		 		
			mid *= 0.5f;
		}

		for (int i = 0; i < mChildren.size; ++i) {
			Transform t = mChildren[i];

			if (!mHorizontal) {			
				// Vertical layouts step downward, which matches the top-first order of
				// SortVertical.
				t.localPosition = new Vector3 (0f, -i * CellSize + mid,0);			
			} else {				
				t.localPosition = new Vector3 (i * CellSize - mid , 0f);			
			} 	
		}
	}
}
