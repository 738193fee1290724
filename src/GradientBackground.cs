/*
 * Picks a random top/bottom color pair on wake and makes its own camera a depth-only overlay that
 * skips one layer. A second camera, one depth lower, draws only that layer, where a four-vertex
 * quad with vertex colors forms the gradient backdrop. onComboxChange recolors the same mesh, so
 * it depends on Awake having built it.
 */
using UnityEngine;

public class GradientBackground : MonoBehaviour {

	[SerializeField]
	public Shader m_shader;

	[SerializeField]
	public int gradientLayer = 7;

	private Camera camera;
	
	public Colors[] colorsNomal;
	public Colors[] colorsCombo;
	
	private Colors colorNomal;


	private Mesh mesh;
	
	void Awake(){
		
		// The int overload of Random.Range excludes the upper bound, so any index of colorsNomal
		// can come out.
		int level = Random.Range(0,colorsNomal.Length);
		colorNomal = colorsNomal[level];

		this.camera = GetComponent<Camera>();

		gradientLayer = Mathf.Clamp(this.gradientLayer, 0, 31);
		
		if (!this.camera) {
			Debug.LogError("Must attach GradientBackground script to the camera");
			return;
		}
		
		this.camera.clearFlags = CameraClearFlags.Depth;
		// Clearing this layer's bit stops the main camera from drawing the gradient plane a second
		// time; for layer 7 that removes bit value 128.
		this.camera.cullingMask &= ~(1 << gradientLayer);
		
		var gradientCam = new GameObject("Gradient Cam", typeof(Camera)).GetComponent<Camera>();
		// The lower depth renders first, and the main camera only clears depth, so the gradient
		// stays visible behind the scene.
		gradientCam.depth = this.camera.depth - 1.0f;
		gradientCam.cullingMask = 1 << gradientLayer;
		
		this.mesh = new Mesh();
		this.mesh.vertices = new Vector3[]
		{
			new Vector3(-10, 0.577f, 1),
			new Vector3(10, 0.577f, 1),
			new Vector3(-10, -0.577f, 1),
			new Vector3(10,  -0.577f, 1)
		};
		
		this.mesh.colors = new Color[]
		{
			this.colorNomal.top,
			this.colorNomal.top,
			this.colorNomal.bottom,
			this.colorNomal.bottom

		};
		
		// Two triangles, 0-1-2 and 1-3-2, cover the quad, and the colors blend from the top row to
		// the bottom row.
		this.mesh.triangles = new int[]
		{
			0, 1, 2,
			1, 3, 2,
		};
		
		GameObject plane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
		
		((MeshFilter)plane.GetComponent(typeof(MeshFilter))).mesh = this.mesh;
		
		Material material = new Material(this.m_shader);
		Renderer renderer = plane.GetComponent<Renderer>();
		renderer.material = material;
		
		
		plane.layer = this.gradientLayer;
		
	}

	public void onComboxChange(int comboLevel){

		if (comboLevel == 0) {

			this.mesh.colors = new Color[]
			{
				this.colorNomal.top,
				this.colorNomal.top,
				this.colorNomal.bottom,
				this.colorNomal.bottom

			};

		} else {

			// Level n uses colorsCombo[n - 1], so level 1 maps to index 0; any level above the
			// array length leaves the colors as they are.
			if (comboLevel <= colorsCombo.Length) {
				Colors color = colorsCombo [comboLevel - 1];
				this.mesh.colors = new Color[] {
					color.top,
					color.top,
					color.bottom,
					color.bottom

				};
			}
		}
	}

	[System.Serializable]
	public class Colors
	{
		public Color top;
		public Color bottom;

		public Colors(Color top, Color bottom)
		{
			this.top = top;
			this.bottom = bottom;
		}
	}
}
