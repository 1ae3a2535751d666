/*
 * Builds and animates a single playing card as a procedural mesh. Rebuild makes one sub-mesh per
 * texture (paper body with optional rounded corners, a transparent symbol overlay, and an optional
 * back cover), then merges them into one Unity Mesh with matching materials and adds two corner
 * text labels. Update calls TryBuild on the first frame, then plays one of two motions. A timed
 * fly-and-flip started by SetFlyTarget takes priority over a homing throw started by ThrowCard.
 * The throw hides the card near its target, spawns a hit effect, and destroys the card and its
 * helper objects two seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//
// Playing cards
//

public class DeadCard : MonoBehaviour {

	/// <summary>
	/// Must supply an Atlas, a Stock and a Stock.DefaultMaterial, or IsValid fails and Rebuild only
	/// logs an error.
	/// </summary>
	public CardDef Definition;
	public GameObject cardObject;
	public CardTextures cardTextures;
	public Transform cardTextPrefab;

	const float THROW_SMOOTHER=0.5f;
	const float CARD_ROTATION_RATE=900.0f;
	/// <summary>
	/// Distance in world units between the thrown container and its target below which the card is
	/// hidden and the hit effect fires.
	/// </summary>
	const float MIN_DISTANCE_TO_TARGET=0.4f;

	/// <summary>
	/// Parent object created by ThrowCard; the throw moves and steers this container while the card
	/// only spins inside it.
	/// </summary>
	GameObject		cardContainer;
	Transform		cardText;
	TextMesh		cardTextMesh1;
	TextMesh		cardTextMesh2;
	GameObject		hitEffect;
	Transform		cardText1;
	Transform		cardText2;
	/// <summary>
	/// Throw target object created by the position overload of ThrowCard; DestroyCard removes it
	/// with the card.
	/// </summary>
	GameObject		hitPosition;

	private bool m_built;
	private bool m_flying;
	private float m_flyTime;
	private float m_flyDuration;
	private Vector3 m_flySource;
	private Vector3 m_flyTarget;

	private bool thrown;
	private float throwTime;
	private float throwSpeed;
	private Vector3 throwSource;
	private Transform throwTarget;

	/// <summary>
	/// Corner texture coordinates: UV0 top-left, UV1 top-right, UV2 bottom-right, UV3 bottom-left;
	/// the quad builders assign these per corner.
	/// </summary>
	private Vector2 UV0 = new Vector2(0.0f, 1.0f);
	private Vector2 UV1 = new Vector2(1.0f, 1.0f);
	private Vector2 UV2 = new Vector2(1.0f, 0.0f);
	private Vector2 UV3 = new Vector2(0.0f, 0.0f);

	public const float DEFAULT_CARD_SCALE = 0.065f;

	//
	// Properties
	//

	CardAtlas Atlas {
		get { return Definition !=null ? Definition.Atlas : null; }
	}

	CardStock Stock {
		get { return Definition !=null ? Definition.Stock : null; }
	}

	/// <summary>
	/// Records a fly animation that Update plays from source to target over duration seconds,
	/// starting now. While it runs, the throw motion is skipped.
	/// </summary>
	public void SetFlyTarget(Vector3 source, Vector3 target, float duration) {
		this.m_flying = true;
		this.m_flyTime = Time.time;
		this.m_flyDuration = duration;
		this.m_flySource = source;
		this.m_flyTarget = target;
	}

	/// <summary>
	/// Wraps a fixed world position in a new "CardTarget" object so the Transform overload can home
	/// in on it. DestroyCard later removes that object.
	/// </summary>
	public void ThrowCard(Transform source, Quaternion initialDirection, Vector3 position, float speed, GameObject hitEffect) {
		hitPosition = new GameObject();
		hitPosition.name = "CardTarget";
		hitPosition.transform.position = position;
		ThrowCard(source, initialDirection, hitPosition.transform, speed, hitEffect);
	}

	//
	// hit effect= placeholder for custom hit behavor per card type
	//
	public void ThrowCard(Transform source, Quaternion initialDirection, Transform target, float speed, GameObject hitEffect) {
		// Requires a non-null source. The card is re-parented under a new container placed at the
		// source, with the card tilted 55 degrees on its local x axis. The container takes
		// initialDirection as its starting heading, which Update then bends toward the target.
		this.thrown=true;
		this.throwTime=Time.time;
		this.throwSpeed=speed;
		this.throwSource=source.position;
		this.throwTarget=target;
		this.hitEffect=hitEffect;
		
		cardContainer = new GameObject();
		cardContainer.name="CardContainer";
		
		// add this flying card to a new game object, maintain script values
		this.transform.position = new Vector3(source.position.x, source.position.y, source.position.z);
		cardContainer.transform.position = new Vector3(source.position.x, source.position.y, source.position.z);
		
		this.transform.parent = cardContainer.transform;
		this.transform.eulerAngles = new Vector3(55, 0, 0);
		cardContainer.transform.rotation = new Quaternion(initialDirection.x, initialDirection.y, initialDirection.z, initialDirection.w);
	}
	
	/// <summary>
	/// Mathf.Lerp clamps its factor, so this returns (tu, tv) limited to the 0..1 range; for
	/// example, UV(1.2, -0.5) gives (1, 0).
	/// </summary>
	Vector2 UV (float tu, float tv) {
		float u = Mathf.Lerp (0, 1, tu);
		float v = Mathf.Lerp (0, 1, tv);
		return new Vector2(u, v);
	}
	
	void BuildCorner3 (SubMesh data, Vector3 v0, Vector3 v1, Vector3 v2) {
		BuildCorner3(data, v0, v1, v2, Color.white);
	}
	
	/// <summary>
	/// Fills a rounded quarter corner as a triangle fan around v0, from v1 to v2 along a quarter
	/// arc split into smooth+1 steps. For example, with smooth=1, stepa is pi/4 and one arc point
	/// is added at v0 + 0.707*(v2-v0) + 0.707*(v1-v0). That gives triangles (n0, n0+1, n0+3) and
	/// (n0, n0+3, n0+2). Swapping v1 and v2 reverses the winding, which the back cover uses.
	/// </summary>
	void BuildCorner3 (SubMesh data, Vector3 v0, Vector3 v1, Vector3 v2, Color color) {
		CardStock stock = Definition.Stock;
		int smooth = stock.Smooth;
		
		int n0 = data.VertexList.Count;
		data.AddVertex (v0, UV(0.0f, 1.0f), color);
		data.AddVertex (v1, UV(0.0f, 1.0f), color);
		data.AddVertex (v2, UV(1.0f, 0.0f), color);
		
		float stepa = (Mathf.PI / 2.0f) / (smooth + 1);
		
		Vector3 v1v0 = v1 - v0;
		Vector3 v2v0 = v2 - v0;
		
		for (int i=0; i<=smooth; i++) {
			if (i<smooth) {
				float a = (i+1) * stepa;
				float sina = Mathf.Sin(a);
				float cosa = Mathf.Cos(a);
				Vector3 p = v0 + sina * v2v0 + cosa * v1v0;
				Vector2 uv = UV(sina, cosa);
				data.AddVertex(p, uv, color);
			}
			
			// Arc vertices start after the three anchors, so the arc point for step i sits at
			// n0+3+i. The first triangle starts from v1, and the last one closes on v2.
			int curi = n0 + 3 + i;
			int preci = (i == 0) ? n0+1 : curi-1;
			int nexti = (i<smooth) ? curi : n0+2;
			
			data.AddTriangle(n0, preci, nexti);
		}
	}
	
	/// <summary>
	/// Axis-aligned quad centred on pos, with size as half extents, split into two triangles
	/// sharing corner n0.
	/// </summary>
	void Square(SubMesh data, Texture2D paperTexture, Vector3 pos, Vector2 size, Color color) {
		int n0 = data.VertexList.Count;
		Vector2 uv0=UV0;
		Vector2 uv1=UV1;
		Vector2 uv2=UV2;
		Vector2 uv3=UV3;
		
		data.AddVertex (pos+new Vector3(-size.x, size.y, 0), uv0, color);
		data.AddVertex (pos+new Vector3(size.x, size.y, 0), uv1, color);
		data.AddVertex (pos+new Vector3(size.x, -size.y, 0), uv2, color);
		data.AddVertex (pos+new Vector3(-size.x, -size.y, 0), uv3, color);
		
		data.AddTriangle(n0, n0+1, n0+2);
		data.AddTriangle(n0, n0+2, n0+3);
	}
	
	//
	// Undistorted square from four corners
	//
	void Square4(SubMesh data, Texture2D paperTexture, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Color color, bool vflip, bool hflip) {
		// Maps v0..v3 to the top-left, top-right, bottom-right and bottom-left texture corners.
		// vflip swaps top and bottom, and hflip swaps left and right; for example, hflip alone
		// gives v0 the coordinate (1,1).
		int n0 = data.VertexList.Count;
		
		// UV mapping
		Vector2 uvl = UV3;
		Vector2 uvr = UV2;
		Vector2 uvt = UV1;
		Vector2 uvb = UV0;
		if (vflip) {
			Vector2 tuv;
			tuv=uvl; uvl=uvb; uvb=tuv;
			tuv=uvr; uvr=uvt; uvt=tuv;
		}
		if (hflip) {
			Vector2 tuv;
			tuv=uvl; uvl=uvr; uvr=tuv;
			tuv=uvb; uvb=uvt; uvt=tuv;
		}
		
		data.AddVertex (v0, uvb, color);
		data.AddVertex (v1, uvt, color);
		data.AddVertex (v2, uvr, color);
		data.AddVertex (v3, uvl, color);
		
		data.AddTriangle(n0, n0+1, n0+2);
		data.AddTriangle(n0, n0+2, n0+3);
	}
	
	/// <summary>
	/// Covers the outline v0..v3 with a three-triangle fan around v4, which sits on the shared
	/// edge. v4 gets the texture coordinate (0, 0.5), halfway between UV0 and UV3.
	/// </summary>
	void Square5(SubMesh data, Texture2D paperTexture, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Color color, bool flip) {
		int n0 = data.VertexList.Count;
		
		Vector2 uvl=UV0;
		Vector2 uvb=UV1;
		Vector2 uvr=UV2;
		Vector2 uvt=UV3;
		Vector2 uvm=(uvl+uvt)/2.0f;
		
		if (!flip) {
			data.AddVertex (v0, uvt, color);
			data.AddVertex (v1, uvr, color);
			data.AddVertex (v2, uvb, color);
			data.AddVertex (v3, uvl, color);
			data.AddVertex (v4, uvm, color);
		} else {
			data.AddVertex (v0, uvl, color);
			data.AddVertex (v1, uvb, color);
			data.AddVertex (v2, uvr, color);
			data.AddVertex (v3, uvt, color);
			data.AddVertex (v4, uvm, color);
		}
		
		data.AddTriangle (n0+4, n0+0, n0+1);
		data.AddTriangle (n0+4, n0+1, n0+2);
		data.AddTriangle (n0+4, n0+2, n0+3);
	}
	
	public bool IsValid() {
		if (Definition!=null && Definition.Atlas!=null && Definition.Stock!=null && Definition.Stock.DefaultMaterial!=null)
			return true;
		return false;
	}
	
	//
	// Bits are read right to left and top to bottom in 5x5 pattern
	//
	static int[] patternBits = new int[] {
		0, // 0
		128, // A
		8194, 8322, // 2-3
		20485, 20613, 20805, 20821, // 4-7
		21845, 23213, 121389 // 8-J
	};
	
	/// <summary>
	/// Seventeen anchor points given as fractions of card width and height.
	/// </summary>
	static Vector2[] patternPos = new Vector2[] {
		new Vector2(1.0f/4,1.0f/10),
		new Vector2(2.0f/4,1.0f/10),
		new Vector2(3.0f/4,1.0f/10),
		
		new Vector2(1.0f/4,4.0f/10),
		new Vector2(2.0f/4,3.0f/10),
		new Vector2(3.0f/4,4.0f/10),
		
		new Vector2(1.0f/4,5.0f/10),
		new Vector2(2.0f/4,5.0f/10),
		new Vector2(3.0f/4,5.0f/10),

		new Vector2(1.0f/4,6.0f/10),
		new Vector2(2.0f/4,7.0f/10),
		new Vector2(3.0f/4,6.0f/10),

		new Vector2(1.0f/4,9.0f/10),
		new Vector2(2.0f/4,9.0f/10),
		new Vector2(3.0f/4,9.0f/10),

		new Vector2(2.0f/4,1.0f/4),
		new Vector2(2.0f/4,3.0f/4)
	};
	
	/// <summary>
	/// Heart and Diamond give red; any other string, including null, gives black.
	/// </summary>
	static Color GetSymbolColor (string shape) {
		return (shape=="Heart" || shape=="Diamond") ? Color.red : Color.black;
	}
	
	/// <summary>
	/// Geometry for one material. Vertex, TexCoords and Colors entries stay aligned because
	/// AddVertex appends to all three. Indices are local to this sub-mesh until Rebuild offsets
	/// them.
	/// </summary>
	class SubMesh {
		public List<Vector3> VertexList = new List<Vector3>();
		public List<int> IndexList = new List<int>();
		public List<Vector2> TexCoords = new List<Vector2>();
		public List<Color> Colors = new List<Color>();
		
		public SubMesh () {
			VertexList = new List<Vector3>();
		IndexList = new List<int>();
		}
		
		public void AddVertex (Vector3 v, Vector2 uv, Color color) {
			VertexList.Add(v);
			TexCoords.Add(uv);
			Colors.Add(color);
		}
		
		public void AddTriangle (int a, int b, int c) {
			IndexList.Add(a);
			IndexList.Add(b);
			IndexList.Add(c);
		}
	}
	
	class CardMesh {
		public List<Material> Materials = new List<Material>();
		public List<SubMesh> MeshList = new List<SubMesh>();
		
		public CardMesh () {}
		
		/// <summary>
		/// Adds a sub-mesh together with its material, so MeshList[i] and Materials[i] stay paired
		/// as Unity sub-mesh i and material slot i.
		/// </summary>
		public SubMesh NewSubMesh (Material mat) {
			SubMesh sub = new SubMesh();
			MeshList.Add(sub);
			Materials.Add(mat);
			return sub;
		}
		
		/// <summary>
		/// Concatenates in MeshList order. Rebuild's index offsets rely on this order. The
		/// texture-coordinate and colour versions below use the same order.
		/// </summary>
		public List<Vector3> GetCombinedVertices() {
			if (MeshList.Count>0) {
				List<Vector3> combined = new List<Vector3>();
				foreach (SubMesh sub in MeshList) {
					combined.AddRange(sub.VertexList);
				}
				return combined;
			} else
				return MeshList[0].VertexList;
		}
		
		public List<Vector2> GetCombinedTexCoords() {
			if (MeshList.Count>0) {
				List<Vector2> combined = new List<Vector2>();
				foreach (SubMesh sub in MeshList) {
					combined.AddRange(sub.TexCoords);
				}
				return combined;
			} else
				return MeshList[0].TexCoords;
		}
		
		public List<Color> GetCombinedColors() {
			if (MeshList.Count>0) {
				List<Color> combined = new List<Color>();
				foreach (SubMesh sub in MeshList) {
					combined.AddRange(sub.Colors);
				}
				return combined;
			} else
				return MeshList[0].Colors;
		}
	}
	
	/// <summary>
	/// Returns the cached sub-mesh for cardImage, or creates one with a new material. A null
	/// texture gives null. LastMat is reused only when it already shows this texture with the
	/// stock's default shader. Otherwise a copy of the default material is made for transparent
	/// parts, or a Mobile/Diffuse one for opaque parts.
	/// </summary>
	SubMesh GetMesh(CardMesh card, Dictionary<Texture2D,SubMesh> table, Texture2D cardImage, bool isTransparent) {
		if (cardImage!=null) {
			if (table.ContainsKey(cardImage)) {
				return table[cardImage];
			} else {
				Material mat=LastMat;
				if (LastMat==null || LastMat.mainTexture!=cardImage || LastMat.shader!=Stock.DefaultMaterial.shader) {
					if (isTransparent) {
						mat=new Material(Stock.DefaultMaterial);
					} else {
						mat=new Material(Shader.Find("Mobile/Diffuse"));
					}
					mat.mainTexture=cardImage;
					LastMat=mat;
				}
				return (table[cardImage]=card.NewSubMesh(mat));
			}
		}
		return null;
	}
	
	/// <summary>
	/// Static, so the material reuse check in GetMesh is shared by every card instance.
	/// </summary>
	static Material LastMat = null;
	
	/// <summary>
	/// Stops before touching the mesh when the definition is incomplete, or when no CardTextures is
	/// assigned or found on cardObject.
	/// </summary>
	public void Rebuild() {
		if (!IsValid()) {
			Debug.LogError("The card definition is not valid.");
			return;
		}
		
		if (cardTextures == null && cardObject != null) {
			cardTextures = cardObject.GetComponent<CardTextures>();
		}

		if (cardTextures == null) {
			Debug.Log("Card Textures Missing");
			return;
		}

		// check range of card stock values (size, card etc), correct if possible.
		Stock.Validate();
		
		// one submesh per texture
		Dictionary<Texture2D,SubMesh> lastMap = new Dictionary<Texture2D,SubMesh>();
		
		CardMesh card = new CardMesh();
		
		// Created first, so the paper body is sub-mesh 0 and its vertices come first in the
		// combined arrays.
		SubMesh subback = GetMesh(card, lastMap, cardTextures.cardPaper, false);

		// Half extents of the card (wm, hm) and of the inner area inside the border (wm1, hm1).
		// For example, Size (2,3) with Border (0.1,0.1) gives wm=1, hm=1.5, wm1=0.9 and hm1=1.4.
		float wm = Stock.Size.x / 2;
		float hm = Stock.Size.y / 2;
		
		float wm1 = wm - Stock.Border.x;
		float hm1 = hm - Stock.Border.y;
		
		
		// Inner rectangle corners; the Vector2 values widen to Vector3 with z=0.
		Vector3 v0 = new Vector2(-wm1, hm1);
		Vector3 v1 = new Vector2(wm1, hm1);
		Vector3 v2 = new Vector2(wm1, -hm1);
		Vector3 v3 = new Vector2(-wm1, -hm1);
		
		// Points on the outer edge beside each inner corner: v4/v5 on top, v67/v76 on the right,
		// v8/v9 on the bottom, and vAB/vBA on the left.
		Vector3 v4 = new Vector2(-wm1, hm);
		Vector3 v5 = new Vector2(wm1, hm);
		Vector3 v67 = new Vector2(wm, hm1);
		Vector3 v76 = new Vector2(wm, -hm1);
		Vector3 v8 = new Vector2(wm1, -hm);
		Vector3 v9 = new Vector2(-wm1, -hm);
		Vector3 vAB = new Vector2(-wm, -hm1);
		Vector3 vBA = new Vector2(-wm, hm1);

		// Midpoints of the left and right inner edges, used as fan centres by Square5 for the back
		// border.
		Vector3 vhl=new Vector3(-wm1, 0.0f, 0.0f);
		Vector3 vhr=new Vector3(wm1, 0.0f, 0.0f);
		
		// Rounded layout: one centre quad, four border strips and four corner fans. With smooth
		// off, a single full-size quad is used instead.
		if (Stock.Smooth>0) {
			Square4(subback, cardTextures.cardPaper, v0, v1, v2, v3, Color.white, false, false);
			Square4(subback, cardTextures.cardPaper, v4, v5, v1, v0, Color.white, false, false);
			Square4(subback, cardTextures.cardPaper, v1, v67, v76, v2, Color.white, false, false);
			Square4(subback, cardTextures.cardPaper, v3, v2, v8, v9, Color.white, false, false);
			Square4(subback, cardTextures.cardPaper, vBA, v0, v3, vAB, Color.white, false, false);
			BuildCorner3(subback, v0, vBA, v4);
			BuildCorner3(subback, v1, v5, v67);
			BuildCorner3(subback, v2, v76, v8);
			BuildCorner3(subback, v3, v9, vAB);
		} else {
			// no rounded corners
			Vector3 vp4 = new Vector3(-wm, hm, 0.0f);
			Vector3 vp5 = new Vector3(wm, hm, 0.0f);
			Vector3 vp8 = new Vector3(wm, -hm, 0.0f);
			Vector3 vp9 = new Vector3(-wm, -hm, 0.0f);
			Square4(subback, cardTextures.cardPaper, vp4, vp5, vp8, vp9, Color.white, false, false);
		}

		//
		// Card symbol and value
		//
		CardShape symbolShape = Atlas.FindById(Definition.Symbol);
		if (symbolShape == null && !string.IsNullOrEmpty(Definition.Symbol)) {
			Debug.LogError(string.Format("Symbol shape '{0}' is not defined in atlas.", Definition.Symbol));
		}

		CardShape cardImage = Definition.FullImage ? Atlas.FindById(Definition.Image) : null;
		CardShape nonFullImage = !Definition.FullImage ? Atlas.FindById(Definition.Image) : null;

		// Symbol overlay covers only the inner rectangle and uses the transparent material path.
		SubMesh symbolMesh = GetMesh(card, lastMap, cardTextures.cardSymbol, true);
		Square4(symbolMesh, cardTextures.cardSymbol, v0, v1, v2, v3, Color.white, false, false);

		//
		// Value
		//
		CardShape valueShape = Atlas.FindById(Definition.Text);
		if (valueShape == null && !string.IsNullOrEmpty(Definition.Text)) {
			Debug.LogError(string.Format("Text shape '{0}' is not defined in atlas.", Definition.Text));
		}

		//
		// Double-sided back cover
		//
		if (Stock.TwoSided) {
			// The back reverses the vertex order of the front quad, so its triangles face the
			// other way. The paper lookup returns the existing body sub-mesh, so the black border
			// pieces are appended to sub-mesh 0.
			SubMesh submesh = GetMesh(card, lastMap, cardTextures.cardBack, false);
			Square4(submesh, cardTextures.cardBack, v1, v0, v3, v2, Color.white, false, false);

			submesh = GetMesh(card, lastMap, cardTextures.cardPaper, false);
			Square4(submesh, cardTextures.cardPaper, v5, v4, v0, v1, Color.black, false, false);
			Square5(submesh, cardTextures.cardPaper, v2, v76, v67, v1, vhr, Color.black, false);
			Square4(submesh, cardTextures.cardPaper, v2, v3, v9, v8, Color.black, false, false);
			Square5(submesh, cardTextures.cardPaper, v0, vBA, vAB, v3, vhl, Color.black, false);
			
			BuildCorner3(submesh, v1, v67, v5, Color.black);
			BuildCorner3(submesh, v2, v8, v76, Color.black);
			BuildCorner3(submesh, v3, vAB, v9, Color.black);
			BuildCorner3(submesh, v0, v4, vBA, Color.black);
		}

		Mesh mesh = SetupMesh();
		mesh.vertices = card.GetCombinedVertices().ToArray();
		// Body indices are used unchanged because its vertices start at 0 in the combined array.
		mesh.triangles = subback.IndexList.ToArray();
		mesh.uv = card.GetCombinedTexCoords().ToArray();
		mesh.colors = card.GetCombinedColors().ToArray();

		// sub-meshes
		if (card.MeshList.Count>1) {
			// Each later sub-mesh's indices are shifted by the total vertex count of the
			// sub-meshes before it. For example, with 40 body vertices and 4 symbol vertices,
			// sub-mesh 1 shifts by 40 and sub-mesh 2 by 44.
			mesh.subMeshCount = card.MeshList.Count;
			int vertexCount=0;
			for (int i=1; i<card.MeshList.Count; i++) {
				SubMesh sub=card.MeshList[i];
				int[] idx=sub.IndexList.ToArray();
				vertexCount+=card.MeshList[i-1].VertexList.Count;
				for (int j=0; j<idx.Length; j++) {
					idx[j]+=vertexCount;
				}
				mesh.SetTriangles(idx, i);
			}
		}
		
		mesh.RecalculateBounds();
		mesh.Optimize();
		mesh.RecalculateNormals();
		
		// Material order matches sub-mesh order, because NewSubMesh adds both together.
		renderer.sharedMaterials=card.Materials.ToArray();

		// Labels are created once; later rebuilds keep the existing ones.
		if (cardText == null) {
			cardText = DrawCardText(Definition.Text, Color.black);
		}
	}
	
	/// <summary>
	/// Ensures the object has a renderer and mesh filter, then assigns a fresh empty mesh.
	/// </summary>
	Mesh SetupMesh() {
		if (GetComponent<MeshRenderer>()==null)
			gameObject.AddComponent(typeof(MeshRenderer));
		MeshFilter mf=GetComponent<MeshFilter>();
		if (mf==null)
			mf=gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		
		return mf.mesh=new Mesh ();
	}
	
	//
	// Object lifecycle methods
	//
	
	public void TryBuild() {
		// m_built is set even when Rebuild exits early, so an invalid card is not retried each
		// frame.
		if (!m_built) {
			Rebuild();
			m_built=true;
		}
	}
	
	void Update () {
		// Once per session
		TryBuild();

		//
		// Do flying
		//
		if (m_flying)
		{
			// Position moves linearly while yaw turns from 0 to -180 degrees. For example, with
			// duration 2 and t=0.5, k is 0.25, so the card is a quarter of the way along at yaw
			// -45. Past the duration, the card snaps to the target with the flip complete.
			float t = (Time.time - m_flyTime);
			Vector3 p = transform.position;
			Quaternion q = transform.rotation;
			if (t < m_flyDuration)
			{
				float k = (t / m_flyDuration);
				p = Vector3.Lerp(m_flySource, m_flyTarget, k);
				q = Quaternion.Euler(0.0f, (-180.0f * k), 0.0f);
			}
			else
			{
				p = m_flyTarget;
				q = Quaternion.Euler(0.0f, -180.0f, 0.0f);
				
				// done
				m_flying = false;
			}
			transform.position = p;
			transform.rotation = q;
		}
		else if (this.thrown)
		{
			// if card is being thrown/launched
			if (cardContainer!=null) {
				Vector3 curPos=cardContainer.transform.position;
				Vector3 direction=throwTarget.transform.position - cardContainer.transform.position;
				// The turn blend grows with elapsed time. At 0.5 per second it reaches 1 after two
				// seconds, when the container faces the target fully each frame.
				cardContainer.transform.rotation=Quaternion.Lerp(cardContainer.transform.rotation, Quaternion.LookRotation(direction), (Time.time-throwTime) * THROW_SMOOTHER);
				float travelDistance=this.throwSpeed*Time.deltaTime;
				// move the card in the direction it is facing
				curPos+=cardContainer.transform.forward *travelDistance;
				cardContainer.transform.position=curPos;
				// include a slight rotation effect to animate
				this.transform.Rotate(0, 0, CARD_ROTATION_RATE*Time.deltaTime);
				// stop rendering when close to the target
				float distToTarget=Vector3.Distance(cardContainer.transform.position, throwTarget.transform.position);
				if (distToTarget < MIN_DISTANCE_TO_TARGET) {
					// The hit effect is spawned only once, because ShowHitEffect clears hitEffect
					// after creating it.
					this.renderer.enabled = false;
					ShowHitEffect();
				}
			}
		}
	}

	void ShowHitEffect() {
		if (hitEffect!=null) {
			Instantiate(hitEffect, this.transform.position, this.transform.rotation);
			hitEffect=null;
		}
		StartCoroutine(DestroyCard());
	}

	/// <summary>
	/// Waits two seconds, then removes the card together with the helper objects ThrowCard created.
	/// </summary>
	IEnumerator DestroyCard() {
		yield return new WaitForSeconds(2);
		Destroy(this.gameObject);
		Destroy(cardContainer);
		Destroy(hitPosition);
	}

	/// <summary>
	/// Makes two labels from the prefab and parents them to the card, near the upper left and lower
	/// right. Returns the first label, or null when no prefab is set.
	/// </summary>
	Transform DrawCardText(string text, Color color) {
		Vector3 p = new Vector3(base.gameObject.transform.position.x, base.gameObject.transform.position.y, base.gameObject.transform.position.z);
		
		if (cardTextPrefab != null) {
			cardText1 = (Transform)Instantiate(cardTextPrefab, p, this.gameObject.transform.rotation);
			cardText2 = (Transform)Instantiate(cardTextPrefab, p, this.gameObject.transform.rotation);
			
			if (cardText1 != null) {
				cardTextMesh1 = cardText1.GetComponent<TextMesh>();
				if (cardTextMesh1 != null) {
					cardTextMesh1.text = text;
					cardTextMesh1.renderer.material.color = color;
				}
				cardText1.transform.parent = this.gameObject.transform;
				cardText1.transform.localPosition = new Vector3(-0.940f, 1.4f, -0.02f);
			}
			
			if (cardText2 != null) {
				cardTextMesh2 = cardText2.GetComponent<TextMesh>();
				if (cardTextMesh2 != null) {
					cardTextMesh2.text = text;
					cardTextMesh2.renderer.material.color = color;
				}
				
				cardText2.transform.parent = this.gameObject.transform;
				cardText2.transform.localPosition = new Vector3(0.93f, -(1.30f), -0.020f);
			}
		}
		return cardText1;
	}

	/// <summary>
	/// Multiplies the current label scale, so effects stack; for example, two calls with 0.5 leave
	/// the labels at a quarter of their size.
	/// </summary>
	public void SetScaleModifier(float scaleMod) {
		if (cardText1 != null) {
			cardText1.localScale = new Vector3(cardText1.localScale.x * scaleMod, cardText1.localScale.y * scaleMod, cardText1.localScale.z * scaleMod);
		}
		if (cardText2 != null) {
			cardText2.localScale = new Vector3(cardText2.localScale.x * scaleMod, cardText2.localScale.y * scaleMod, cardText2.localScale.z * scaleMod);
		}
	}
}
