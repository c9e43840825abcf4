/*
 * Builds a radar-style chart mesh on this object's MeshFilter from the per-series values in mData.
 * Each series becomes a ring of mDiv spokes, with the value at spoke j placed at angle j/mDiv·2π,
 * measured from +y toward +x, and scaled by 1/mMaxValue. CreateChartData picks one of two
 * builders. The fill builder draws each series as a fan of triangles from the centre. The line
 * builder draws each series as a thin band along its outline. Both builders then add mBackDiv
 * concentric background bands behind the data and write every array into one mesh.
 */
using UnityEngine;

public class CobwebChart : Chart {

	/// <summary>
	/// Series i takes colour mBaseColor[i % Length], so with the seven defaults an eighth series
	/// reuses blue; its alpha is always replaced by the alpha field.
	/// </summary>
	public Color[] mBaseColor;
	/// <summary>
	/// Z step between layers: series i sits at i·mDepthPitch and background band b at (b + series
	/// count)·mDepthPitch, so no two layers share a plane.
	/// </summary>
	public float mDepthPitch = 0.001f;
	/// <summary>
	/// Number of background rings; band b spans radius b/mBackDiv to (b+1)/mBackDiv of full size.
	/// </summary>
	public int mBackDiv = 4;
	/// <summary>
	/// Data value that reaches the full radius; a value of 0.5 with the default 1.0 lands halfway
	/// out.
	/// </summary>
	public float mMaxValue = 1.0f;
	public bool Fill;
	public float alpha = 1.0f;
	public Color BackBaseColor = Color.gray;
	public float BackAlpha = 0.5f;
	/// <summary>
	/// Width of the line band in normalized units, cut inward from each data point rather than
	/// centred on it.
	/// </summary>
	public float mThickness = 0.015f;

	/// <summary>
	/// Radius scale on x and y; nothing in this class changes it from 1.
	/// </summary>
	private float mWidth = 1.0f;
	private float mHeight = 1.0f;
	private Mesh mesh;
	private MeshFilter meshFilter;
	private Vector3[] vertices;
	private int[] triangles;
	private Vector2[] uvs;
	private Color[] mColor;
	/// <summary>
	/// Spoke count, read from the length of the first series on each rebuild.
	/// </summary>
	private int mDiv;
	// Use this for initialization
    private CobwebChart()
    {
        // Defaults to two series of six spokes, all zero, plus seven series colours.
        int num1 = 6;
        this.mData = new float[2][];
        this.mData[0] = new float[num1];
        this.mData[1] = new float[num1];
        this.mBaseColor = new Color[7]
        {
      Color.blue,
      Color.red,
      Color.green,
      Color.yellow,
      Color.magenta,
      Color.cyan,
      Color.gray
        };
    }

    /// <summary>
    /// Each rebuild reallocates every array, so switching Fill and rebuilding replaces the whole
    /// mesh.
    /// </summary>
    protected override void CreateChartData()
	{
		if (Fill) {
			CreateChartData_Fill ();
		} else {
			CreateChartData_Line ();
		}
	}
	private void CreateChartData_Fill()
	{
		// Reuses the mesh already on the filter if there is one, so repeated rebuilds update it in
		// place.
		mDiv = mData[0].Length;
		meshFilter = (MeshFilter)GetComponent("MeshFilter");
		mesh = meshFilter.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.Clear();
		}
		// Per spoke: 3 vertices per series triangle plus 4 per background quad. With 2 series, 6
		// spokes and 4 rings this gives (6+16)·6 = 132 vertices and (6+24)·6 = 180 triangle
		// indices.
		vertices = new Vector3[(mData.Length * 3 + mBackDiv * 4) * mDiv];
		mColor = new Color[(mData.Length * 3 + mBackDiv * 4) * mDiv];
		uvs = new Vector2[(mData.Length * 3 + mBackDiv * 4) * mDiv];
		triangles = new int[(mData.Length * 3 + mBackDiv * 6) * mDiv];

		// Data triangles use exactly 3 vertices and 3 indices each, so the background starts at
		// the same offset in both arrays.
		int BackDivIdx = mData.Length * mDiv * 3;
		int BTriangleIdx = mData.Length * mDiv * 3;

		for (int i = 0; i < mData.Length; i++)
		{
			for (int j = 0; j < mDiv; j++) {
				float Z = i * mDepthPitch;
				// Idx is the next spoke, wrapping the last spoke back to 0 so the ring closes.
				int Idx = j + 1;
				if (Idx == mDiv)
				{
					Idx = 0;
				}
				float v1 = mData[i][j] / mMaxValue;
				float v2 = mData[i][Idx] / mMaxValue;
				// Vertices are never shared: each segment has its own centre, its own spoke j
				// point and its own spoke j+1 point. Neighbouring segments therefore duplicate rim
				// points, which keeps per-segment UVs distinct.
				vertices[(i * mDiv + j) * 3 + 0] = new Vector3(0, 0, Z);
				vertices[(i * mDiv + j) * 3 + 1] = new Vector3(
					Mathf.Sin((float)j / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v1, 
					Mathf.Cos((float)j / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v1, 
					Z);
				vertices[(i * mDiv + j) * 3 + 2] = new Vector3(
					Mathf.Sin((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v2, 
					Mathf.Cos((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v2, 
					Z);

				for( int k = 0; k < 3; k++ ) {
					mColor[(i * mDiv + j) * 3 + k] = mBaseColor[i % mBaseColor.Length];
					mColor[(i * mDiv + j) * 3 + k].a = alpha;
				}

				uvs[(i * mDiv + j) * 3 + 0] = new Vector2( 0, 0 );
				uvs[(i * mDiv + j) * 3 + 1] = new Vector2( (float)(j + 0) / (float)mDiv, 1 );
				// The far rim vertex gets u = (j+1)/mDiv, not Idx/mDiv, so on the last segment u
				// runs to 1 instead of jumping back to 0.
				uvs[(i * mDiv + j) * 3 + 2] = new Vector2( (float)(j + 1) / (float)mDiv, 1 );
			}
		}


		for( int i = 0; i < mBackDiv; i++ )
		{
			// v1 is the outer radius and v2 the inner; for ring 0 the inner radius is 0, so its
			// quads collapse to triangles at the centre.
			float v1 = (float)(i + 1) / (float)mBackDiv;
			float v2 = (float)(i) / (float)mBackDiv;
			for( int j = 0; j < mDiv; j++ ) {
				float Z = (i + mData.Length) * mDepthPitch;
				int Idx = j + 1;
				if (Idx == mDiv)
				{
					Idx = 0;
				}

				Color COL = BackBaseColor;
				// Even rings are darkened to 80% for an alternating pattern; this also scales
				// alpha, but the next line overwrites alpha anyway.
				if ( ( i % 2 ) == 0 ) {
					COL *= 0.8f;
				}
				COL.a = BackAlpha * alpha;

				vertices[BackDivIdx + (i * mDiv + j) * 4 + 0] = new Vector3(
					Mathf.Sin((float)(j + 0) / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v2, 
					Mathf.Cos((float)(j + 0) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v2, 
					Z);
				// Sin uses Idx and Cos uses j+1; on the last spoke these are 0 and mDiv, which
				// give the same angle because cosine repeats every 2π.
				vertices[BackDivIdx + (i * mDiv + j) * 4 + 1] = new Vector3(
					Mathf.Sin((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v2, 
					Mathf.Cos((float)(j+1) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v2, 
					Z);
				vertices[BackDivIdx + (i * mDiv + j) * 4 + 2] = new Vector3(
					Mathf.Sin((float)j / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v1, 
					Mathf.Cos((float)j / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v1, 
					Z);
				vertices[BackDivIdx + (i * mDiv + j) * 4 + 3] = new Vector3(
					Mathf.Sin((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v1, 
					Mathf.Cos((float)(j+1) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v1, 
					Z);
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 0] = COL;
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 1] = COL;
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 2] = COL;
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 3] = COL;
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 0] = new Vector2( (float)(j + 0) / (float)mDiv, 0.0f );
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 1] = new Vector2( (float)(j + 1) / (float)mDiv, 0.0f );
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 2] = new Vector2( (float)(j + 0) / (float)mDiv, 1.0f );
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 3] = new Vector2( (float)(j + 1) / (float)mDiv, 1.0f );
			}
		}

		// Data Triangle
		for (int i = 0; i < mData.Length; i++) {
			for (int j = 0; j < mDiv; j++) {
				// Each data triangle is centre, spoke j, spoke j+1. With angles rising clockwise
				// in x-right, y-up space, this winds clockwise, the same direction as the quads
				// below.
				triangles[(i * mDiv + j) * 3 + 0] = 0 + (i * mDiv + j) * 3;
				triangles[(i * mDiv + j) * 3 + 1] = 1 + (i * mDiv + j) * 3;
				triangles[(i * mDiv + j) * 3 + 2] = 2 + (i * mDiv + j) * 3;
			}
		}
		// BackGround Triangle
		for( int k = 0; k < mBackDiv; k++ ) {
			for (int j = 0; j < mDiv; j++) {
				// Quad corners are 0 inner j, 1 inner j+1, 2 outer j, 3 outer j+1, split into
				// triangles 0-2-1 and 1-2-3.
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 0] = 0 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 1] = 2 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 2] = 1 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 3] = 1 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 4] = 2 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 5] = 3 + BackDivIdx + (k * mDiv + j) * 4;
			}
		}
		// Update
		if (mesh.vertices.Length != vertices.Length) {
			mesh.triangles = null;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.colors = mColor;
		// Normals are recalculated from the new triangles, and bounds from the new vertices so
		// culling uses the new extent.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "CobwebChartMesh";
	}
	void CreateChartData_Line()
	{
		mDiv = mData[0].Length;
		meshFilter = (MeshFilter) GetComponent("MeshFilter");
		mesh = meshFilter.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.Clear();
		}
		// Line mode needs 4 vertices and 6 indices per series segment. The defaults give (8+16)·6
		// = 144 vertices and (12+24)·6 = 216 indices.
		vertices = new Vector3[(mData.Length * 4 + mBackDiv * 4) * mDiv];
		mColor = new Color[(mData.Length * 4 + mBackDiv * 4) * mDiv];
		uvs = new Vector2[(mData.Length * 4 + mBackDiv * 4) * mDiv];
		triangles = new int[(mData.Length * 6 + mBackDiv * 6) * mDiv];

		// Offsets differ here: the series take 4 vertices but 6 indices per segment, so the
		// background starts at different positions in the two arrays.
		int BackDivIdx = mData.Length * mDiv * 4;
		int BTriangleIdx = mData.Length * mDiv * 6;

		for (int i = 0; i < mData.Length; i++)
		{
			for (int j = 0; j < mDiv; j++) {
				float Z = i * mDepthPitch;
				int Idx = j + 1;
				if (Idx == mDiv)
				{
					Idx = 0;
				}
				float v1 = mData[i][j] / mMaxValue;
				float v2 = mData[i][Idx] / mMaxValue;

				// Inner edge: radius v − mThickness. A value below mThickness gives a negative
				// factor, which puts this point on the opposite side of the centre.
				vertices[(i * mDiv + j) * 4 + 0] = new Vector3(
					Mathf.Sin((float)(j) / (float)mDiv * 2.0f * Mathf.PI) * mWidth * (v1 - mThickness), 
					Mathf.Cos((float)(j) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * (v1 - mThickness), 
					Z);
				vertices[(i * mDiv + j) * 4 + 1] = new Vector3(
					Mathf.Sin((float)(Idx) / (float)mDiv * 2.0f * Mathf.PI) * mWidth * (v2 - mThickness), 
					Mathf.Cos((float)(Idx) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * (v2 - mThickness), 
					Z);
				// Outer edge sits exactly on the data value, matching where the fill mode's rim
				// would be.
				vertices[(i * mDiv + j) * 4 + 2] = new Vector3(
					Mathf.Sin((float)j / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v1, 
					Mathf.Cos((float)j / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v1, 
					Z);
				vertices[(i * mDiv + j) * 4 + 3] = new Vector3(
					Mathf.Sin((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v2, 
					Mathf.Cos((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v2, 
					Z);

				for( int k = 0; k < 4; k++ ) {
					mColor[(i * mDiv + j) * 4 + k] = mBaseColor[i % mBaseColor.Length];
					mColor[(i * mDiv + j) * 4 + k].a = alpha;
				}

				// u follows the angle and v runs from 0 on the inner edge to 1 on the outer edge,
				// the same layout as the background quads.
				uvs[(i * mDiv + j) * 4 + 0] = new Vector2((float)(j + 0) / (float)mDiv, 0 );
				uvs[(i * mDiv + j) * 4 + 1] = new Vector2((float)(j + 1) / (float)mDiv, 0 );
				uvs[(i * mDiv + j) * 4 + 2] = new Vector2((float)(j + 0) / (float)mDiv, 1 );
				uvs[(i * mDiv + j) * 4 + 3] = new Vector2((float)(j + 1) / (float)mDiv, 1 );
			}
		}


		// BACKGROUND Array
		for( int i = 0; i < mBackDiv; i++ )
		{
			// Background rings use the same layout as in fill mode; only BackDivIdx and
			// BTriangleIdx differ.
			float v1 = (float)(i + 1) / (float)mBackDiv;
			float v2 = (float)(i) / (float)mBackDiv;
			for( int j = 0; j < mDiv; j++ ) {
				float Z = (i + mData.Length) * mDepthPitch;
				int Idx = j + 1;
				if (Idx == mDiv)
				{
					Idx = 0;
				}

				Color COL = BackBaseColor;
				if ( ( i % 2 ) == 0 ) {
					COL *= 0.8f;
				}
				COL.a = BackAlpha * alpha;

				vertices[BackDivIdx + (i * mDiv + j) * 4 + 0] = new Vector3(
					Mathf.Sin((float)(j + 0) / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v2, 
					Mathf.Cos((float)(j + 0) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v2, 
					Z);
				vertices[BackDivIdx + (i * mDiv + j) * 4 + 1] = new Vector3(
					Mathf.Sin((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v2, 
					Mathf.Cos((float)(j+1) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v2, 
					Z);
				vertices[BackDivIdx + (i * mDiv + j) * 4 + 2] = new Vector3(
					Mathf.Sin((float)j / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v1, 
					Mathf.Cos((float)j / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v1, 
					Z);
				vertices[BackDivIdx + (i * mDiv + j) * 4 + 3] = new Vector3(
					Mathf.Sin((float)Idx / (float)mDiv * 2.0f * Mathf.PI) * mWidth * v1, 
					Mathf.Cos((float)(j+1) / (float)mDiv * 2.0f * Mathf.PI) * mHeight * v1, 
					Z);
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 0] = COL;
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 1] = COL;
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 2] = COL;
				mColor[BackDivIdx + (i * mDiv + j) * 4 + 3] = COL;
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 0] = new Vector2( (float)(j + 0) / (float)mDiv, 0.0f );
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 1] = new Vector2( (float)(j + 1) / (float)mDiv, 0.0f );
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 2] = new Vector2( (float)(j + 0) / (float)mDiv, 1.0f );
				uvs[BackDivIdx + (i * mDiv + j) * 4 + 3] = new Vector2( (float)(j + 1) / (float)mDiv, 1.0f );
			}
		}

		// Data Triangle
		for (int i = 0; i < mData.Length; i++) {
			for (int j = 0; j < mDiv; j++) {
				// Same 0-2-1 / 1-2-3 split as the background, so the line band and the rings share
				// one winding.
				triangles[(i * mDiv + j) * 6] = 0 + (i * mDiv + j) * 4;
				triangles[(i * mDiv + j) * 6 + 1] = 2 + (i * mDiv + j) * 4;
				triangles[(i * mDiv + j) * 6 + 2] = 1 + (i * mDiv + j) * 4;
				triangles[(i * mDiv + j) * 6 + 3] = 1 + (i * mDiv + j) * 4;
				triangles[(i * mDiv + j) * 6 + 4] = 2 + (i * mDiv + j) * 4;
				triangles[(i * mDiv + j) * 6 + 5] = 3 + (i * mDiv + j) * 4;
			}
		}
		// BackGround Triangle
		for( int k = 0; k < mBackDiv; k++ ) {
			for (int j = 0; j < mDiv; j++) {
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 0] = 0 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 1] = 2 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 2] = 1 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 3] = 1 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 4] = 2 + BackDivIdx + (k * mDiv + j) * 4;
				triangles[BTriangleIdx + (k * mDiv + j) * 6 + 5] = 3 + BackDivIdx + (k * mDiv + j) * 4;
			}
		}
		// Update
		if (mesh.vertices.Length != vertices.Length) {
			mesh.triangles = null;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.colors = mColor;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshFilter.sharedMesh = mesh;
		// Renamed on every rebuild, so a mesh reused after switching modes takes this mode's name.
		meshFilter.sharedMesh.name = "CobwebLineChartMesh";
	}
}
