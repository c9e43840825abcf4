/*
 * Builds concentric filled discs, one per row of mData, and colours each disc's wedges in
 * proportion to that row's values. CreateChartData computes cumulative radii, emits a separate
 * centre-edge-edge triangle for each of mDiv steps per disc, and loads the arrays into the
 * MeshFilter's shared mesh. UpdateData then recolours each triangle by the slice it falls in and
 * writes the colours back.
 */
using UnityEngine;

public class PieChart : Chart{
	public int mDiv = 128;
	public float mDepthPitch = 0.001f;
	public float DefaultRadius = 0.5f;
	public Color SimpleColor = Color.cyan;
	public Color[] mBaseColor;
	public float[] mRadius;
	public float alpha = 1.0f;

	Mesh mesh;
	MeshFilter meshFilter;
	Vector3[] vertices;
	int[] triangles;
	Vector2[] uvs;
	Color[] mColor;

	float mWidth = 1.0f;
	float mHeight = 1.0f;

	PieChart(){
		int size = 6;
		mData = new float[2][];
		mData[0] = new float[size];
		for(int i=0;i<mData[0].Length;i++){
			mData[0][i] = 1/(float)(i+2);
		}
		
		size = 4;
		mData[1] = new float[size];
		for(int i=0;i<mData[1].Length;i++){
			mData[1][i] = 1/(float)(i+2);
		}

		mBaseColor = new Color[]{Color.blue, Color.red, Color.green, Color.yellow, Color.magenta, Color.cyan, Color.gray};
	}

	protected override void CreateChartData () {
		meshFilter = (MeshFilter)GetComponent("MeshFilter");
		mesh = meshFilter.sharedMesh;
		if(mesh == null){
			mesh = new Mesh();
		}
		mesh.Clear();
		
		float[] radius = null;
		// Radii accumulate from mRadius, with DefaultRadius added per disc beyond it; without
		// mRadius the discs are 0.5 and 1.0, so each later disc covers the earlier ones' area and
		// is set apart only by its z offset.
		if(mRadius != null){
			if(mData.Length > mRadius.Length){
				radius = new float[mData.Length];
			}else{
				radius = new float[mRadius.Length];
			}
			for(int i=0;i<mRadius.Length;i++){
				radius[i] = 0;
			}
			if(mRadius.Length > 0){
				radius[0] = mRadius[0];
				for(int i=1;i<mRadius.Length;i++){
					radius[i] = mRadius[i] + radius[i-1];
				}
				for(int i=mRadius.Length;i<mData.Length;i++){
					radius[i] = radius[i-1] + DefaultRadius;
				}
			}else{
				for(int i=0;i<radius.Length;i++){
					radius[i] = DefaultRadius*(i+1);
				}
			}
		}else{
			radius = new float[mData.Length];
			radius[0] = DefaultRadius;
			for(int i=1;i<mData.Length;i++){
				radius[i] = radius[i-1] + DefaultRadius;
			}
		}

		vertices = new Vector3[mData.Length * mDiv * 3];
		mColor = new Color[mData.Length * mDiv * 3];
		uvs = new Vector2[mData.Length * mDiv * 3];
		int count = 0;

		for(int j=0;j<mData.Length;j++){
			for(int i=0;i < mDiv;i++){
				float z = j*mDepthPitch;
				// Each step k = j*mDiv+i owns three vertices (centre, edge at angle i, edge at
				// angle i+1) that no other triangle shares, so every wedge takes one flat colour
				// with no blending into its neighbours.
				vertices[ (j*mDiv + i)*3 ] = new Vector3(0,0,  z);
				vertices[ (j*mDiv + i)*3 + 1] = new Vector3( Mathf.Sin( (float)i/(float)mDiv * 2 * Mathf.PI) * mWidth*radius[j],Mathf.Cos( (float)i/(float)mDiv * 2 * Mathf.PI) * mHeight*radius[j],  z);
				vertices[ (j*mDiv + i)*3 + 2] = new Vector3( Mathf.Sin( (float)(i+1)/(float)mDiv * 2 * Mathf.PI) * mWidth*radius[j],Mathf.Cos( (float)(i+1)/(float)mDiv * 2 * Mathf.PI) * mHeight*radius[j],  z);

				mColor[ (j*mDiv + i)*3 ] = Color.cyan;
				mColor[ (j*mDiv + i)*3 + 1] = Color.cyan;
				mColor[ (j*mDiv + i)*3 + 2] = Color.cyan;

				uvs[ (j*mDiv + i)*3] = new Vector2(0,0);
				uvs[ (j*mDiv + i)*3 + 1] = new Vector2( (float)i/(float)mDiv,1);
				uvs[ (j*mDiv + i)*3 + 2] = new Vector2( (float)(i+1)/(float)mDiv,1);
			}
			count++;
		}

		triangles = new int[ 3 * mData.Length*mDiv];

		for(int j=0;j<mData.Length;j++){
			for(int i=0;i < mDiv;i++){
				// Indices map straight onto the vertex triples, so triangle k is just 3k, 3k+1,
				// 3k+2.
				triangles[ (j*mDiv + i)*3 ] = 0 + (j*mDiv + i)*3;
				triangles[ (j*mDiv + i)*3 + 1] = 1 + (j*mDiv + i)*3;
				triangles[ (j*mDiv + i)*3 + 2] = 2 + (j*mDiv + i)*3;
			}
		}

		if(mesh.vertices.Length != vertices.Length){
			mesh.triangles = null;
		}
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.colors = mColor;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "PieChartMesh";
		UpdateData();
	}

	void UpdateData(){
		int fc = 0;
		for(int j=0;j<mData.Length;j++){
			float data_count = 0;
			for(int k=0;k<mData[j].Length;k++){
				// Negative values are left out of the total; in the loop below they still advance
				// data_index but add nothing, so they get no wedges yet use up a palette colour.
				if(mData[j][k] >= 0){
					data_count += mData[j][k];
				}
			}

			int data_index = 0;
			float index_count = mData[j].Length > 0 ? mData[j][0] : 0;

			for(int i=0;i< mDiv;i++){
				// Step i moves to the next value once it reaches that value's cumulative share of
				// mDiv; for sample row 1 (total about 1.283) the first slice covers steps 0 to 49,
				// since 0.5/1.283*128 is about 49.9.
				while(i >= index_count/data_count * mDiv){
					if(data_index+1 >= mData[j].Length){
						break;
					}
					data_index++;
					if(mData[j][data_index] >= 0){
						index_count += mData[j][data_index];
					}else{
						continue;
					}
				}
				Color color;
				if(mData[j].Length == 0){
					color= SimpleColor * (float)i/(float)mDiv;
				}else{
					if(mBaseColor == null){
						color = SimpleColor * (float)data_index/(float)mData[j].Length;
					}else if(mBaseColor.Length == 0){
						color = SimpleColor * (float)data_index/(float)mData[j].Length;
					}else{
						// Offsetting by fc, the count of values in earlier rows, keeps the second
						// row's colours from repeating the first row's.
						color = mBaseColor[(data_index + fc)%mBaseColor.Length];
					}
				}
				color.a = alpha;
				mColor[ (j*mDiv + i)*3 ] = color;
				mColor[ (j*mDiv + i)*3 + 1] = color;
				mColor[ (j*mDiv + i)*3 + 2] = color;
			}	
			fc += mData[j].Length;
		}

		meshFilter.sharedMesh.colors = mColor;
	}
}
