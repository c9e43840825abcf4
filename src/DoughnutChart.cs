/*
 * Builds a flat mesh of concentric rings, one per row of mData, and colours each ring's steps by
 * which value of that row they fall in. CreateChartData turns the width arrays into cumulative
 * radii, emits an inner and outer vertex for each of mDiv angular steps per ring, joins
 * neighbouring steps into quads and loads the mesh into the MeshFilter. It then calls UpdateData,
 * which rewrites the vertex colours of that same mesh.
 */
using UnityEngine;

public class DoughnutChart : Chart {
	public int mDiv = 128;
	public float mDepthPitch = 0.001f;
	public float DefaultRadius = 0.5f;
	public float DefaultFirstInnerRadius = 0.5f;
	public Color SimpleColor = Color.cyan;
	public Color[] mBaseColor;
	public float[] RWidth;
	public float[] RInnerWidth;
	public float alpha = 1.0f;

	Mesh mesh;
	MeshFilter meshFilter;
	Vector3[] vertices;
	int[] triangles;
	Vector2[] uvs;
	Color[] mColor;

	float mWidth = 1.0f;
	float mHeight = 1.0f;

	DoughnutChart(){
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

		mDiv = 128;
		mDepthPitch = 0.001f;

		RWidth = new float[mData.Length];
		for(int i=0; i<mData.Length; i++){
			// With two rings the widths are 0.65 and 1.0, which accumulate below into outer radii
			// 0.65 and 1.65.
			RWidth[i] = (float)(i + 1) / mData.Length * 0.7f + 0.3f;
		}
		RInnerWidth = new float[mData.Length];
		for(int i=0; i< mData.Length; i++){
			RInnerWidth[i] = 0.3f;
		}

		mBaseColor = new Color[]{Color.blue, Color.red, Color.green, Color.yellow, Color.magenta, Color.cyan, Color.gray};

		if(mData.Length > mBaseColor.Length){
			throw new UnityException("Too may types of data");
		}
	}

	protected override void CreateChartData () {
		float[] radius = null;
		// Outer radii are running sums of RWidth, with DefaultRadius added per ring past its end,
		// so ring j always lies outside ring j-1.
		if(RWidth != null){
			if(mData.Length > RWidth.Length){
				radius = new float[mData.Length];
			}else{
				radius = new float[RWidth.Length];
			}
			for(int i=0;i<RWidth.Length;i++){
				radius[i] = 0;
			}
			if(RWidth.Length > 0){
				radius[0] = RWidth[0];
				for(int i=1;i<RWidth.Length;i++){
					radius[i] = RWidth[i] + radius[i-1];
				}
				for(int i=RWidth.Length;i<mData.Length;i++){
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

		float[] inner_radius = null;
		// The first inner radius is RInnerWidth[0] itself; later ones add RInnerWidth[i] to the
		// previous ring's outer radius, so the defaults give ring 0 from 0.3 to 0.65 and ring 1
		// from 0.95 to 1.65.
		if(RInnerWidth != null){
			if(mData.Length > RInnerWidth.Length){
				inner_radius = new float[mData.Length];
			}else{
				inner_radius = new float[RInnerWidth.Length];
			}
			for(int i=0;i<RInnerWidth.Length;i++){
				inner_radius[i] = 0;
			}
			if(RInnerWidth.Length > 0){
				inner_radius[0] = RInnerWidth[0];
				for(int i=1;i<RInnerWidth.Length;i++){
					inner_radius[i] = RInnerWidth[i] + radius[i-1];
				}
				for(int i=RInnerWidth.Length;i<mData.Length;i++){
					inner_radius[i] = DefaultFirstInnerRadius;
				}
			}else{
				for(int i=0;i<inner_radius.Length;i++){
					inner_radius[i] = DefaultFirstInnerRadius;
				}
			}
		}else{
			inner_radius = new float[mData.Length];
			for(int i=0;i<mData.Length;i++){
				inner_radius[i] = DefaultFirstInnerRadius;
			}
		}

		meshFilter = (MeshFilter)GetComponent("MeshFilter");
		mesh = meshFilter.sharedMesh;
		if(mesh == null){
			mesh = new Mesh();
		}
		mesh.Clear();

		vertices = new Vector3[mData.Length * mDiv*3];
		mColor = new Color[mData.Length * mDiv*3];
		uvs = new Vector2[mData.Length * mDiv*3];
		int count = 0;

		for(int j=0;j<mData.Length;j++){
			for(int i=0;i < mDiv;i++){
				float z = j*mDepthPitch;
				// Vertex 2k is the inner and 2k+1 the outer point of step k = j*mDiv+i; Sin drives
				// x and Cos drives y, so step 0 points along +y and with mDiv 128 step 32 lands on
				// +x.
				vertices[ (j*mDiv + i)*2 ] = new Vector3( Mathf.Sin( (float)i/(float)mDiv * 2 * Mathf.PI) * mWidth*inner_radius[j],Mathf.Cos( (float)i/(float)mDiv * 2 * Mathf.PI) * mHeight*inner_radius[j],  z);
				vertices[ (j*mDiv + i)*2 + 1] = new Vector3( Mathf.Sin( (float)i/(float)mDiv * 2 * Mathf.PI) * mWidth*radius[j],Mathf.Cos( (float)i/(float)mDiv * 2 * Mathf.PI) * mHeight*radius[j],  z);

				mColor[ (j*mDiv + i)*2 ] = Color.cyan;
				mColor[ (j*mDiv + i)*2 + 1] = Color.cyan;

				uvs[ (j*mDiv + i)*2] = new Vector2(0,0);
				uvs[ (j*mDiv + i)*2 + 1] = new Vector2( (float)i/(float)mDiv,1);
			}
			count++;
		}

		triangles = new int[ 6  * mData.Length*mDiv];

		// Step k joins step k+1 with triangles (inner k, outer k, inner k+1) and (inner k+1, outer
		// k, outer k+1).
		for(int j=0;j<mData.Length;j++){
			for(int i=0;i < mDiv - 1;i++){
				triangles[ (j*mDiv + i)*6 ] = 0 + (j*mDiv + i)*2;
				triangles[ (j*mDiv + i)*6 + 1] = 1 + (j*mDiv + i)*2;
				triangles[ (j*mDiv + i)*6 + 2] = 2 + (j*mDiv + i)*2;

				triangles[ (j*mDiv + i)*6 + 3] = 2 + (j*mDiv + i)*2;
				triangles[ (j*mDiv + i)*6 + 4] = 1 + (j*mDiv + i)*2;
				triangles[ (j*mDiv + i)*6 + 5] = 3 + (j*mDiv + i)*2;
			}

			// The last step wraps to the ring's first pair at j*mDiv*2 rather than running into
			// the next ring's vertices.
			int t = mDiv-1;
			triangles[ (j*mDiv + t)*6 ] = 0 + (j*mDiv + t)*2;
			triangles[ (j*mDiv + t)*6 + 1] = 1 + (j*mDiv + t)*2;
			triangles[ (j*mDiv + t)*6 + 2] = 0 + j*mDiv*2;
			
			triangles[ (j*mDiv + t)*6 + 3] = 0 + j*mDiv*2;
			triangles[ (j*mDiv + t)*6 + 4] = 1 + (j*mDiv + t)*2;
			triangles[ (j*mDiv + t)*6 + 5] = 1 + j*mDiv*2;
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
		meshFilter.sharedMesh.name = "DoughnutChartMesh";

		UpdateData();
	}


	void UpdateData(){
		int fc = 0;
		for(int j=0;j<mData.Length;j++){
			float data_count = 0;
			for(int k=0;k<mData[j].Length;k++){
				data_count += mData[j][k];
			}

			int data_index = 0;
			float index_count = mData[j].Length > 0 ? mData[j][0] : 0;

			for(int i=0;i< mDiv;i++){
				// For sample row 0 (total about 1.593) the first boundary is 0.5/1.593*128, about
				// 40.2, so steps 0 to 40 take value 0 and step 41 moves on. A negative value
				// advances data_index without adding to the running total, so it gets no steps;
				// for an empty row 0/0 is NaN, the comparison is false and the loop never runs.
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
					color = SimpleColor * (float)i/(float)mDiv;
				}else{
					if(mBaseColor == null){
						color = SimpleColor * (float)data_index/(float)mData[j].Length;
					}else if(mBaseColor.Length == 0){
						color = SimpleColor * (float)data_index/(float)mData[j].Length;
					}else{
						// fc counts the values in earlier rows, so sample row 1 starts at palette
						// index 6 (gray) and wraps to 0 (blue) instead of repeating row 0's
						// colours.
						color = mBaseColor[(data_index + fc)%mBaseColor.Length];
					}
				}
				color.a = alpha;
				mColor[ (j*mDiv + i)*2] = color;
				mColor[ (j*mDiv + i)*2 + 1] = color;
			}	
			fc += mData[j].Length;
		}

		// Writes only colours, so it relies on CreateChartData having set meshFilter and a mesh
		// with a matching vertex count.
		meshFilter.sharedMesh.colors = mColor;
	}
}
