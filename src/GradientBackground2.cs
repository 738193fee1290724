/*
 * Builds a gradient backdrop from three stacked bands: eight vertices sit in four rows at the
 * heights in m_elevationsTopDown, and each row is colored from the chosen level's colors. Awake
 * removes the component when m_level has no entry in m_colors. Start then turns its camera into a
 * depth-only overlay and adds a lower camera that draws only the gradient layer. After that it
 * schedules UpdateColors, which sets each row to its end color because its blend factor is fixed
 * at 1. Each Colors entry needs at least four start colors and four end colors.
 */
using UnityEngine;

[RequireComponent( typeof( Camera ) )]
public class GradientBackground2 : MonoBehaviour {


	public Colors[] m_colors;

	[SerializeField]
	public Shader m_shader;

	[SerializeField]
	public Vector4 m_elevationsTopDown = new Vector4(0.577f, 0.300f, -0.100f, -0.300f );
	
	[SerializeField]
	public float m_width = 1;

	private Camera m_camera;
	private Camera gradientCam;
	private Mesh mesh;

	private Color[] m_startColors;
	private Color[] m_endColors;

	public int m_level = 0;

	public int gradientLayer = 7;

	void Awake(){
		// An m_level equal to or above the array length would index past the end in Start.
		if (m_level >= m_colors.Length) {
			Debug.LogError ("Not enough colors for level " + m_level + " on " + name);
			Destroy (this);
		}
	}

	void Start () {

		m_startColors = this.m_colors[m_level].startColors;
		m_endColors = this.m_colors[m_level].endColors;
		this.m_camera = gameObject.GetComponent<Camera>();

		// Layers run from 0 to 31, so after the clamp the shifts below stay within an int mask.
		this.gradientLayer = Mathf.Clamp(this.gradientLayer, 0, 31);
		
		if (!this.m_camera) {
			Debug.LogError("Must attach GradientBackground script to the camera");
			return;
		}
		
		this.m_camera.clearFlags = CameraClearFlags.Depth;
		// Removes the gradient layer from this camera, so only the lower camera draws the plane.
		this.m_camera.cullingMask &= ~(1 << gradientLayer);
		
		this.gradientCam = new GameObject("Gradient Cam", typeof(Camera)).GetComponent<Camera>();
		this.gradientCam.depth = this.m_camera.depth - 1;
		this.gradientCam.cullingMask = 1 << gradientLayer;
		
		this.mesh = new Mesh();
		// Vertex pairs 0-1, 2-3, 4-5 and 6-7 are the left and right ends of rows at elevations x,
		// y, z and w, spanning from -m_width to m_width at z = 1.
		this.mesh.vertices = new Vector3[]
		{
			new Vector3(-m_width, this.m_elevationsTopDown.x, 1),
			new Vector3(m_width, this.m_elevationsTopDown.x, 1),
			new Vector3(-m_width, this.m_elevationsTopDown.y, 1),
			new Vector3(m_width, this.m_elevationsTopDown.y, 1),
			new Vector3(-m_width, this.m_elevationsTopDown.z, 1),
			new Vector3(m_width, this.m_elevationsTopDown.z, 1),
			new Vector3(-m_width, this.m_elevationsTopDown.w, 1),
			new Vector3(m_width, this.m_elevationsTopDown.w, 1),
		};
		
		this.mesh.colors = new Color[]
		{
			m_startColors[0], m_startColors[0],
			m_startColors[1], m_startColors[1],
			m_startColors[2], m_startColors[2],
			m_startColors[3], m_startColors[3]
		};
		
		// Each pair of adjacent rows forms two triangles, giving three bands whose colors blend
		// between neighbouring rows.
		this.mesh.triangles = new int[]
		{
			0, 1, 2,
			1, 3, 2,
			2, 3, 4,
			3, 5, 4,
			4, 5, 6,
			5, 7, 6
		};
		
		Material material = new Material(this.m_shader);
		
		GameObject plane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
		
		((MeshFilter)plane.GetComponent(typeof(MeshFilter))).mesh = this.mesh;

		Renderer renderer = plane.GetComponent<Renderer>();
		renderer.material = material;
		
		
		plane.layer = this.gradientLayer;

		// The first call comes after a random 0 to 1 second delay, and calls then repeat every 100
		// seconds.
		InvokeRepeating ("UpdateColors", Random.Range (0.0f, 1.0f), 100);
	}
	
	void UpdateColors(){

		// With alpha at 1, each Color.Lerp below returns the end color exactly.
		float alpha = 1.0f;
		
		Color color1InCurrent = Color.Lerp (
			m_startColors[0],
			m_endColors[0],
			alpha
		);
		Color color2InCurrent = Color.Lerp (
			m_startColors[1],
			m_endColors[1],
			alpha 
		);
		Color color3InCurrent = Color.Lerp (
			m_startColors[2],
			m_endColors[2],
			alpha 
		);
		Color color4InCurrent = Color.Lerp (
			m_startColors[3],
			m_endColors[3],
			alpha 
		);
		
		// The mesh stays null when Start returned early for lack of a camera.
		if (mesh != null) {
			this.mesh.colors = new Color[]
			{
				color1InCurrent, color1InCurrent,
				color2InCurrent, color2InCurrent,
				color3InCurrent, color3InCurrent,
				color4InCurrent, color4InCurrent
			};
		}
	}

	[System.Serializable]
	public class Colors
	{
		public Color[] startColors;
		public Color[] endColors;

		public Colors(Color[] start, Color[] end)
		{
			startColors = start;
			endColors = end;
		}
	}
}
