/*
 * Paints decals into the textures of a target object's renderers and can later blend or put those
 * textures back. A hidden service object carries a projector and an orthographic camera. For each
 * visible renderer, the renderer gets a private layer so only it and the texture quad are seen.
 * The camera renders into a new RenderTexture, and that texture replaces the material's texture.
 * Detect builds the shared service objects once, and every painting entry point calls it first.
 * RestoreContainer components on the renderers keep textures from before painting: Restore blends
 * them back in, SaveStateForRestore replaces them with snapshots, and FullRestore puts them back.
 * Options are static fields set by builder methods that run while the params arguments are
 * evaluated, and the params-based methods reset those fields to defaults when they finish.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

namespace evteRio
{
/// <summary>
/// All members are static, so every call works on the same service objects and option fields, and a
/// setting stays in place until something changes or resets it.
/// </summary>
public class UVPaint : MonoBehaviour {

#region --- init  ---

	/// <summary>
	/// Projector shaders read from the ShadeCont prefab in Detect. GetMaterial and
	/// GetMaterialRestore swap them onto WorkMaterial.
	/// </summary>
	static Shader PC;
	static Shader PCTwoSides;
	static Shader PCRestore;
	/// <summary>
	/// The one material handed to the projector by every paint. Detect creates it last, so a null
	/// value means setup has not run yet.
	/// </summary>
	static Material WorkMaterial;
	/// <summary>
	/// Decal used by FIX, loaded from Resources on first use, so FIX re-renders a texture without
	/// adding a new mark.
	/// </summary>
	static Texture2D emptyTexture;

	/// <summary>
	/// Unlit quad on layer 31 that shows the texture being painted. During a paint it is parented
	/// to Dec, one unit in front of the camera.
	/// </summary>
	static Renderer QuadRenderer;
	static Transform QuadTransform;

	/// <summary>
	/// Swapped onto materials during a render. The material being painted gets EmptyShader, and the
	/// other materials of the same renderer get IgnoreProjector.
	/// </summary>
	static Shader EmptyShader;
	static Shader IgnoreProjector;

	/// <summary>
	/// Both are components of Dec, so positioning and rotating Dec aims the projector and the
	/// camera together.
	/// </summary>
	static Projector projector;
	static Camera newcam;

	/// <summary>
	/// Persistent service object that hosts the projector and camera. It stays inactive except
	/// while a paint runs.
	/// </summary>
	static Transform Dec;
	/// <summary>
	/// Persistent holder of the FixRenDec component, created once by CommonSet.
	/// </summary>
	static GameObject fix;

	/// <summary>
	/// Property names that Create has painted at least once. Each name is added only if it is not
	/// already present.
	/// </summary>
	static List <string> Shader_Propeties;
	/// <summary>
	/// A 256 by 256 depth target. It is filled by a full-scene render before Create and Restore
	/// paint, and shaders read it as _ShadowMapTex.
	/// </summary>
	static RenderTexture depth_Texture;
	/// <summary>
	/// Scale-and-bias matrix built in Detect: x, y and z each become 0.5 * v + 0.5. This maps the
	/// range -1..1 onto 0..1, so -1 gives 0, 0 gives 0.5 and 1 gives 1.
	/// </summary>
	static Matrix4x4 texMatrix;
	/// <summary>
	/// Loaded once, then set as the global _FalloffTex on every Detect call.
	/// </summary>
	static Texture2D falloffTexture;
	/// <summary>
	/// Written to the projector material's _DeepAngle when that property exists. It is 0.5 unless
	/// Normalized_DeepAlpha changes it, and Reset_All_Options sets it back to 0.5.
	/// </summary>
	static float Normalized_Deep_Alpha = 0.5f;

	/// <summary>
	/// Set by NormalizedAlpha, so that a later DecalColor call also scales its alpha by
	/// Normalized_Alpha.
	/// </summary>
	static bool AlphaStarted;
#endregion

#region --- build  ---

//build new decal
[Obsolete ("This Constructor has been deprecated. Use UVPaint.Create (GameObject TargetGameObject,Vector3 SpotPosition,Quaternion SpotRotation,Texture2D Decal, UVPaint Options[] ", true)]
public static void Brush (GameObject TargetGameObject, Vector3 SpotPosition, Quaternion SpotRotation, Texture2D Decal, float Size, Color DecalColor)
{
// The Obsolete attribute has error set to true, so any call to Brush fails to compile. The body
// shows the basic pass: one render per material into a fresh RenderTexture, which then replaces
// that material's main texture.
Detect ();	CommonSet ();
Dec.gameObject.SetActive (true);

Dec.position = SpotPosition;
Dec.rotation = SpotRotation;
// Projector size is 0.3 * Size, and the camera copies it, so both cover the same square. Size 2
// gives 0.6, so the view spans 1.2 units.
projector.orthographicSize = 0.3f * Size;
projector.material = GetMaterial (false);
projector.material.color = DecalColor;
projector.ignoreLayers = 0;
newcam.orthographicSize = projector.orthographicSize;
newcam.cullingMask = -1;

RenderTexture TotalRen ;
// Frustum planes are computed once for the spot. Renderers whose bounds fall outside them are
// skipped.
Plane[] planes = GeometryUtility.CalculateFrustumPlanes (newcam);
// Layer counter. Each visible renderer takes the next lower layer, so the first one gets 30 and
// the second 29.
int ignoreLayer = 31;

Renderer[] rends = TargetGameObject.GetComponentsInChildren<Renderer> ();
projector.gameObject.layer = 31;
for (int i = 0; i < rends.Length; i++) {				
if (rends[i].GetComponent<IgnoreUVPaint> () == null) {
if (GeometryUtility.TestPlanesAABB (planes, rends [i].bounds)) {	
	int DeafaultLayer = rends [i].gameObject.layer;
	ignoreLayer--;
	rends [i].gameObject.layer = ignoreLayer;
	// ignoreLayers is the complement of one bit, so the projector draws only on this renderer. For
	// layer 30, ~(1 << 30) ignores every layer except 30. The camera mask keeps layer 31 (the
	// service objects) plus this layer.
	projector.ignoreLayers = ~(1 << ignoreLayer);
	newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);
//---check RestoreContainer for add UVPaint_Options[] Options param---
	bool restore_container_was_added = false;
	RestoreContainer Restore_Container = rends[i].GetComponent <RestoreContainer> ();
	if (Restore_Container == null) {
		Restore_Container = rends [i].gameObject.AddComponent <RestoreContainer> ();
		restore_container_was_added = true;
	}
	// A container added just now gets one slot per material, to hold that material's texture as it
	// was before the first paint.
	if (restore_container_was_added) Restore_Container.Textures = new Texture [rends [i].materials.Length];
	//--------------------------------------------------------------------

	//fill all textures
	List<Shader> shaders = new List<Shader>();
	// Original shaders are captured before the loop because every pass overwrites the shaders of
	// all materials on the renderer.
	for (int j = 0; j < rends[i].materials.Length; j++)
	{
  		shaders.Add(rends[i].materials[j].shader);		
	}


	for(int j = 0; j < rends[i].materials.Length; j++)
	{
		Shader oldShader = rends[i].materials[j].shader;
		rends[i].materials[j].shader = EmptyShader;
		for(int k = 0; k < rends[i].materials.Length; k++)
		{	
			if(rends[i].materials[k] != rends[i].materials[j]){
				rends[i].materials[k].shader = IgnoreProjector;
			}
		}
		// A missing texture is replaced by a blank 512 by 512 one, so the render target has a size
		// to copy.
		if(rends[i].materials[j].mainTexture == null) rends[i].materials[j].mainTexture = new Texture2D(512, 512);



		if (restore_container_was_added) {
			// Stored before rendering, so the container keeps the unpainted texture.
			Restore_Container.Textures [j] = rends [i].materials [j].mainTexture;
		}



		// The render target matches the source texture's width and height and has a 24-bit depth
		// buffer.
		TotalRen = new RenderTexture (rends [i].materials [j].mainTexture.width, rends [i].materials [j].mainTexture.height, 24, UnityEngine.RenderTextureFormat.Default);
		TotalRen.name = "TotalRen";
		TotalRen.wrapMode = TextureWrapMode.Repeat;

		projector.material.mainTexture = rends [i].materials [j].mainTexture;
		projector.material.SetTexture ("_Dec", Decal);

		newcam.targetTexture = TotalRen;
		newcam.Render ();
		// Only textures named TotalRen or TotalFor, which this class creates, are destroyed here.
		// This happens after the render has already read them, and other textures are left alone.
		if (rends [i].materials [j].mainTexture.name.Equals ("TotalRen") || rends [i].materials [j].mainTexture.name.Equals ("TotalFor"))
			Destroy(rends [i].materials [j].mainTexture);		
		
		//save result
		rends[i].materials[j].mainTexture = TotalRen;
		// The painted material's own shader comes back first. The loop below then restores every
		// material's shader from the captured list.
		rends[i].materials[j].shader = oldShader;



		// !TwoSided
		for(int k = 0; k < rends[i].materials.Length; k++)
		{
			rends[i].materials[k].shader = shaders[k];
		}		


			
	}
	// The layer goes back to its original value only after all materials of this renderer are
	// done.
	rends[i].gameObject.layer = DeafaultLayer;
}}}
//	==============end loop===========
projector.material = null;
newcam.targetTexture = null;
Dec.gameObject.SetActive (false);	
}


#endregion

#region --- FIX old decal ---

//fix Decal -old version
public static void FIX(Renderer REN)
{
// Re-renders every material of REN through the camera with a blank decal, converting each result
// into a readable Texture2D. Dec is placed at the renderer, flipped and moved. For a renderer at
// the origin facing +z, Dec ends at (0, 0, 0.3) looking toward -z.
Detect ();
Dec.gameObject.SetActive (true);

Dec.position = REN.gameObject.transform.position;
Dec.rotation = REN.gameObject.transform.rotation;
Dec.forward = -Dec.forward;
Dec.Translate ((-Dec.forward) * 0.3f, Space.World);
// Size 0.3 gives a view 0.6 units across, which is why the quad is scaled to 0.6.
projector.orthographicSize = 0.3f;
projector.material = GetMaterial (false);
projector.ignoreLayers =  0;
newcam.orthographicSize = projector.orthographicSize;
newcam.cullingMask= -1;

QuadTransform.gameObject.SetActive (true);
QuadTransform.parent = Dec;
QuadTransform.localScale = new Vector3 (0.6f, 0.6f, 1f);
QuadTransform.localPosition = new Vector3 (0f, 0f, 1f);
QuadTransform.localRotation = Quaternion.AngleAxis (0, new Vector3 (0f, 0f, 1f));
RenderTexture Total;
int ignoreLayer = 31; 

				// The service object is on layer 31 and the renderer on layer 30, so the camera
				// sees only the quad and REN.
				projector.gameObject.layer = 31;
				
				int DeafaultLayer= REN.gameObject.layer;
				ignoreLayer--;
				REN.gameObject.layer = ignoreLayer;
				projector.ignoreLayers = ~(1 << ignoreLayer);
				newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);
							// Shaders are captured up front because each pass switches the sibling
							// materials to IgnoreProjector.
							List<Shader> shaders = new List<Shader>();
							for(int k = 0; k < REN.materials.Length; k++)
							{
			  					shaders.Add(REN.materials[k].shader);
							}
				for(int i = 0; i < REN.materials.Length; i++)
				{
					
					REN.materials[i].shader = EmptyShader;
					
					for(int j = 0; j < REN.materials.Length; j++)
					{	
						if(REN.materials[j] != REN.materials[i]){
							REN.materials[j].shader = IgnoreProjector;
						}
					}

				if (REN.materials [i].mainTexture == null)
						REN.materials [i].mainTexture = new Texture2D (512, 512);



					// Both dimensions come from the texture's width, so the render target and the
					// result are square.
					Total = new RenderTexture (REN.materials[i].mainTexture.width, REN.materials[i].mainTexture.width, 24, UnityEngine.RenderTextureFormat.Default);
					Total.wrapMode = TextureWrapMode.Repeat;
					
					if (emptyTexture == null)
						emptyTexture = (Texture2D)Resources.Load ("empty");

					// The blank decal means the render adds no mark.
					projector.material.SetTexture ("_Dec", emptyTexture);

					QuadRenderer.material.mainTexture = REN.materials [i].mainTexture;

					newcam.enabled = true;

					projector.enabled = true;

					newcam.targetTexture = Total;	
					Texture2D Final = new Texture2D(REN.materials[i].mainTexture.width, REN.materials[i].mainTexture.width, TextureFormat.ARGB32, false);

					newcam.Render ();
					// ReadPixels copies from RenderTexture.active, so Total must be active before
					// the read.
					RenderTexture.active = Total;
				  	Final.ReadPixels(new Rect(0, 0, Total.width, Total.height), 0, 0);
					Final.name = "TotalFor";
					Final.Apply();

					newcam.targetTexture = null;					
					RenderTexture.active = null;				
					// After the copy the RenderTexture is destroyed, leaving only the Texture2D
					// named TotalFor on the material.
					Destroy(Total);	
		
				if (REN.materials [i].mainTexture.name.Equals ("TotalRen") || REN.materials [i].mainTexture.name.Equals ("TotalFor"))
					Destroy(REN.materials [i].mainTexture);		
					// The material now holds the TotalFor copy. Because of that name, a later
					// paint or FullRestore may destroy it.
					REN.materials[i].mainTexture = Final;
// !TwoSided	restore		
					for(int k = 0; k < REN.materials.Length; k++)
					{
			  			REN.materials[k].shader = shaders[k];
					}	
				}
				

			
	REN.gameObject.layer= DeafaultLayer;
	QuadRenderer.material.mainTexture = null;
	projector.material = null;
	newcam.targetTexture = null;
	Dec.gameObject.SetActive (false);
}

//fix Decal -old version, saving the results as images
public static void FIX(Renderer REN, string PathToSaveImage)
{
// Same placement and render pass as the other FIX, but it works on the shared materials and on
// every property recorded in the renderer's RestoreContainer. Each result is also saved as a PNG.
Detect ();
Dec.gameObject.SetActive (true);

Dec.position = REN.gameObject.transform.position;
Dec.rotation = REN.gameObject.transform.rotation;
Dec.forward = -Dec.forward;
Dec.Translate ((-Dec.forward) * 0.3f, Space.World);
projector.orthographicSize = 0.3f;
projector.material = GetMaterial (false);
projector.ignoreLayers =  0;
newcam.orthographicSize = projector.orthographicSize;
newcam.cullingMask= -1;

QuadTransform.gameObject.SetActive (true);
QuadTransform.parent = Dec;
QuadTransform.localScale = new Vector3 (0.6f, 0.6f, 1f);
QuadTransform.localPosition = new Vector3 (0f, 0f, 1f);
QuadTransform.localRotation = Quaternion.AngleAxis (0, new Vector3 (0f, 0f, 1f));
RenderTexture Total;
int ignoreLayer = 31; 
// Renderers without a RestoreContainer are not rendered. The method then only moves the service
// object, restores state and resets options.
RestoreContainer Restore_Container = REN.GetComponent <RestoreContainer> ();

projector.gameObject.layer = 31;

int DeafaultLayer= REN.gameObject.layer;
ignoreLayer--;
REN.gameObject.layer = ignoreLayer;
projector.ignoreLayers = ~(1 << ignoreLayer);
newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);

// sharedMaterials are the material assets themselves, so the changes reach every renderer that
// uses them.
Material [] mats = REN.sharedMaterials;

if (Restore_Container != null) {
			List<Shader> shaders = new List<Shader>();
			for(int k = 0; k < mats.Length; k++)
			{
  				shaders.Add(mats[k].shader);
			}
	
		for (int i = 0; i < mats.Length; i++) {
				
			// Texture_by_Property holds one dictionary per material index, keyed by shader
			// property name.
			Dictionary <string, Texture> dic = Restore_Container.Texture_by_Property [i];
					foreach( KeyValuePair<string, Texture> pair in dic){
						// The static option field is overwritten by each key. Reset_All_Options at
						// the end sets it back to _MainTex.
						Shader_Property_Name = pair.Key;

					if(mats [i].HasProperty (Shader_Property_Name)){
					
					Texture oldTex = mats [i].GetTexture (Shader_Property_Name);
					mats [i].shader = EmptyShader;
					
					for (int j = 0; j < mats.Length; j++) {				
						if (mats [j] != mats [i]) {
							mats [j].shader = IgnoreProjector;
						}
					}
			
					// A property with no texture gets a blank 512 by 512 texture, so the render
					// has a size.
					if (oldTex == null) {
						oldTex = new Texture2D (512, 512);
						mats [i].SetTexture (Shader_Property_Name, oldTex);
					}	
					
							
					Total = new RenderTexture (oldTex.width, oldTex.width, 24, UnityEngine.RenderTextureFormat.Default);
					Total.wrapMode = TextureWrapMode.Repeat;
					
					QuadRenderer.material.mainTexture = oldTex;					

					if (emptyTexture == null)
						emptyTexture = (Texture2D)Resources.Load ("empty");

					projector.material.SetTexture ("_Dec", emptyTexture);

					newcam.enabled = true;
					projector.enabled = true;

					newcam.targetTexture = Total;	
					Texture2D Final = new Texture2D( oldTex.width,  oldTex.width, TextureFormat.ARGB32, false);

					newcam.Render ();
					RenderTexture.active = Total;
				  	Final.ReadPixels(new Rect(0, 0, Total.width, Total.height), 0, 0);
					Final.name = "TotalFor";
					Final.Apply();

					newcam.targetTexture = null;					
					RenderTexture.active = null;				
					Destroy(Total);	
		
				if (oldTex.name.Equals ("TotalRen") || oldTex.name.Equals ("TotalFor"))
					Destroy (oldTex);		
					// Every processed property is written to disk before it replaces the material
					// texture.
					byte[] bytes = Final.EncodeToPNG ();

				//check path ending in "/"
				if (!PathToSaveImage.EndsWith ("/"))
					PathToSaveImage = PathToSaveImage + "/";

					// The file name joins the renderer name, the property and the material index.
					// For example, a renderer named Wall with _MainTex on material 0 gives
					// Wall_MainTex0.png.
					File.WriteAllBytes (PathToSaveImage + REN.name + Shader_Property_Name + i + ".png", bytes);
	
					mats [i].SetTexture (Shader_Property_Name, Final);
							
// !TwoSided	restore		
					
					for (int j = 0; j < mats.Length; j++) {
						mats [j].shader = shaders [j];
					}	
			}	
				
		}
}
}
	REN.gameObject.layer= DeafaultLayer;
	QuadRenderer.material.mainTexture = null;
	projector.material = null;
	newcam.targetTexture = null;
	Dec.gameObject.SetActive (false);
// The loop above changed Shader_Property_Name, so the options must be reset here.
Reset_All_Options ();
}
#endregion



static void CommonSet ()
{
// Clears the static FixRenDec.Fixed flag on every paint. The persistent fixalldec holder is
// created only once and survives scene loads.
FixRenDec.Fixed = false;
if (fix == null) {
fix = new GameObject ("fixalldec");
DontDestroyOnLoad (fix);
fix.AddComponent<FixRenDec> ();
}
}

#region --- FirstRun  ---
static void Detect ()
{
	// Setup runs only while WorkMaterial is null. Later calls only reapply the global falloff
	// texture.
	if (WorkMaterial == null)
	{
		Shader_Propeties = new List<string>();
	
		//Instantiate QuadRenderer
		QuadRenderer = GameObject.CreatePrimitive (PrimitiveType.Quad).GetComponent<Renderer> ();
		QuadRenderer.gameObject.name = "UVPaint Quad Renderer";
		QuadRenderer.material = (Material)Resources.Load ("UNLITmat");
		QuadTransform = QuadRenderer.GetComponent<Transform> ();
		UnityEngine.Object.Destroy (QuadTransform.GetComponent<Collider> ());

		// IgnoreUVPaint makes the paint loops skip this quad. Layer 31 keeps it inside every
		// camera mask set by the paint methods.
		QuadTransform.gameObject.AddComponent<IgnoreUVPaint> ();
		DontDestroyOnLoad (QuadTransform);
		QuadTransform.gameObject.layer = 31;
		QuadTransform.gameObject.SetActive (false);

		EmptyShader = (Shader)Resources.Load ("emptyShader");
		IgnoreProjector = (Shader)Resources.Load ("Ign");
	
		// Dec and the quad are marked DontDestroyOnLoad, so the same objects serve later scenes.
		Dec = new GameObject ("UVPaint Decal Service").GetComponent<Transform> ();
		Dec.gameObject.SetActive (false);
		DontDestroyOnLoad (Dec);	
	
		depth_Texture = new RenderTexture (256, 256, 16, UnityEngine.RenderTextureFormat.Depth);

		texMatrix = Matrix4x4.identity;
		// Writes the diagonal and translation entries of the bias matrix, as described at its
		// field.
		texMatrix [0, 0] = 0.5f;
		texMatrix [1, 1] = 0.5f;
		texMatrix [2, 2] = 0.5f;
		texMatrix [0, 3] = 0.5f;
		texMatrix [1, 3] = 0.5f;
		texMatrix [2, 3] = 0.5f;

		//load falloff texture
			falloffTexture = (Texture2D)Resources.Load ("ug");

			DontDestroyOnLoad (falloffTexture);
			Shader.SetGlobalTexture ("_FalloffTex", falloffTexture);

		// Projector and camera share Dec, so one transform aims both. The far clip plane of 9999
		// lets the projector reach far surfaces.
		projector = Dec.gameObject.AddComponent <Projector> ();
		projector.orthographic = true;
		projector.farClipPlane = 9999;

		newcam = Dec.gameObject.AddComponent<Camera> ();
		// Aspect 1 makes the camera view square, matching the square quad and projector.
		newcam.aspect = 1f;
		newcam.orthographic = true;
		newcam.clearFlags = CameraClearFlags.SolidColor;
	
		Dec.gameObject.SetActive (true);

		// The three projector shaders come from a prefab loaded from Resources. WorkMaterial is
		// created only after all of them are read.
		GameObject shCont = (GameObject)Resources.Load ("ShadeCont");
		ShadeCont shaders = shCont.GetComponent <ShadeCont> ();
		PC = shaders.PC;
		PCTwoSides = shaders.PCTwoSides;
		PCRestore = shaders.RestorePC;
		WorkMaterial = new Material (PC);


	} else {
		Shader.SetGlobalTexture ("_FalloffTex", falloffTexture);
	}

}

#endregion

#region --- Material shaders  ---

//----------------------------get Material shaders
static Material GetMaterial (bool TwoSides)
{
	// Always returns the same WorkMaterial instance with its shader switched. Every caller that
	// holds it sees the change.
	if (TwoSides)
		WorkMaterial.shader = PCTwoSides;
	else
		WorkMaterial.shader = PC;
	return WorkMaterial;
}

static Material GetMaterialRestore ()
{
	// Same instance as GetMaterial, switched to the restore shader.
	WorkMaterial.shader = PCRestore;
	return WorkMaterial;
}
#endregion




////////////////////////////////////////

#region --  ////build functions, wo TwoSides option ///
[Obsolete ("This Constructor has been deprecated. Use UVPaint.Create (GameObject TargetGameObject,Vector3 SpotPosition,Quaternion SpotRotation,Texture2D Decal, UVPaint Options[] ", false)]
public static void Create (GameObject TargetGameObject, Vector3 SpotPosition, Quaternion SpotRotation, Texture2D Decal, bool TwoSides, float Size, Color DecalColor)
{
// Obsolete with error set to false, so calls compile with a warning. Unlike the params Create, it
// paints only the main texture, skips the depth pre-render and takes no angle.
Detect ();	CommonSet ();
Dec.gameObject.SetActive (true);

Dec.position = SpotPosition;
Dec.rotation = SpotRotation;
Dec.Translate ((-Dec.forward) * 0.3f, Space.World);

RenderTexture TotalRen;
Plane[] planes;
int ignoreLayer;

float QuadSize = 0.3f * Size;
projector.orthographicSize = QuadSize;//	by size

projector.material = GetMaterial (TwoSides);
projector.material.color = DecalColor;


newcam.orthographicSize = projector.orthographicSize;//	by size

// Doubling turns the orthographic half-size into the full view width, so the quad fills the camera
// exactly. For example, Size 1 gives half-size 0.3 and a quad 0.6 wide.
QuadSize *= 2; //	by size

QuadTransform.gameObject.SetActive (true);
QuadTransform.parent = Dec;
QuadTransform.localScale = new Vector3 (QuadSize, QuadSize, 1f);//	by size
QuadTransform.localPosition = new Vector3 (0f, 0f, 1f);
QuadTransform.localRotation = Quaternion.AngleAxis (0, new Vector3 (0f, 0f, 1f));


	planes = GeometryUtility.CalculateFrustumPlanes (newcam);
	ignoreLayer= 31;

	projector.gameObject.layer = 31;
				
				Renderer[] rends = TargetGameObject.GetComponentsInChildren<Renderer> ();
				for (int i = 0; i < rends.Length; i++) {				
					if (rends [i].GetComponent<IgnoreUVPaint> () == null) {
						//check visible
						if (GeometryUtility.TestPlanesAABB (planes, rends [i].bounds)) {
							//----------------
							int DeafaultLayer = rends [i].gameObject.layer;
							ignoreLayer--;
							rends [i].gameObject.layer = ignoreLayer;
							projector.ignoreLayers = ~(1 << ignoreLayer);
							newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);
						
							//---check RestoreContainer for add UVPaint_Options[] Options param---
							bool restore_container_was_added = false;
							RestoreContainer Restore_Container = rends [i].GetComponent<RestoreContainer> ();
							if (Restore_Container == null) {
								Restore_Container = rends [i].gameObject.AddComponent<RestoreContainer> ();
								restore_container_was_added = true;
							}
							// A single-material renderer needs no IgnoreProjector swap, because it
							// has no sibling materials.
							if (rends [i].materials.Length == 1) {
								
								Shader oldShader = rends [i].material.shader;

								rends [i].material.shader = EmptyShader;
							
								if (rends [i].material.mainTexture == null)
									rends [i].material.mainTexture = new Texture2D (512, 512);

								if (restore_container_was_added) {
									// The new container's texture array is sized for its one
									// material.
									Restore_Container.Textures = new Texture[1];
									Restore_Container.Textures [0] = rends [i].material.mainTexture;
								}

					
								TotalRen = new RenderTexture (rends [i].material.mainTexture.width, rends [i].material.mainTexture.height, 24, UnityEngine.RenderTextureFormat.Default);
								TotalRen.name = "TotalRen";
								TotalRen.wrapMode = TextureWrapMode.Repeat;

								QuadRenderer.material.mainTexture = rends [i].material.mainTexture;
								projector.material.SetTexture ("_Dec", Decal);

								newcam.targetTexture = TotalRen;
								newcam.Render ();
					
								if (rends [i].material.mainTexture.name.Equals ("TotalRen") || rends [i].material.mainTexture.name.Equals ("TotalFor"))
									Destroy (rends [i].material.mainTexture);			
					
							rends [i].material.mainTexture = TotalRen;
					
							rends [i].material.shader = oldShader;
			
						} else {
			// With several materials each one gets its own pass, with the other materials switched
			// to IgnoreProjector.
			if (restore_container_was_added)	Restore_Container.Textures = new Texture [rends [i].materials.Length];

						List<Shader> shaders = new List<Shader> ();
						for (int k = 0; k < rends [i].materials.Length; k++) {
							shaders.Add (rends [i].materials [k].shader);
						}
			
						for (int j = 0; j < rends [i].materials.Length; j++) {
				
							Shader oldShader = rends [i].materials [j].shader;
							rends [i].materials [j].shader = EmptyShader;
				
							for (int k = 0; k < rends [i].materials.Length; k++) {				
								if (rends [i].materials [k] != rends [i].materials [j]) {
									rends [i].materials [k].shader = IgnoreProjector;
								}
							}
				
							if (rends [i].materials [j].mainTexture == null)
									rends [i].materials [j].mainTexture = new Texture2D (512, 512);

								if (restore_container_was_added) {
									Restore_Container.Textures [j] = rends [i].materials [j].mainTexture;
								}

							TotalRen = new RenderTexture (rends [i].materials [j].mainTexture.width, rends [i].materials [j].mainTexture.height, 24, UnityEngine.RenderTextureFormat.Default);
							TotalRen.name = "TotalRen";
							TotalRen.wrapMode = TextureWrapMode.Repeat;

							QuadRenderer.material.mainTexture = rends [i].materials [j].mainTexture;
							projector.material.SetTexture ("_Dec", Decal);

							newcam.targetTexture = TotalRen;
							newcam.Render ();

							if (rends [i].materials [j].mainTexture.name.Equals ("TotalRen") || rends [i].materials [j].mainTexture.name.Equals ("TotalFor"))
								Destroy (rends [i].materials [j].mainTexture);			
					
							//save result
							rends [i].materials [j].mainTexture = TotalRen;
						
							rends [i].materials [j].shader = oldShader;	

// !TwoSided	restore		
							for (int k = 0; k < rends [i].materials.Length; k++) {
								rends [i].materials [k].shader = shaders [k];
							}	
						}
				}
				
				// The camera is disabled so it does not render on its own. The explicit Render
				// calls above still draw it.
				newcam.enabled = false;
							rends [i].gameObject.layer = DeafaultLayer;
				}				
		}
	}	
	
//	==============end loop===========
QuadRenderer.material.mainTexture = null;
	projector.material = null;
	newcam.targetTexture = null;
	Dec.gameObject.SetActive (false);
}


[Obsolete ("This Constructor has been deprecated. Use UVPaint.Restore (GameObject TargetGameObject,Vector3 SpotPosition,Quaternion SpotRotation,Texture2D Decal, UVPaint Options[] ", false)]
public static void Restore (GameObject TargetGameObject, Vector3 SpotPosition, Quaternion SpotRotation, Texture2D Decal, float Size, float Normalized_Alpha)
{
	// Blends the saved original texture back into the painted one through the restore shader.
	// Renderers without a RestoreContainer are skipped.
	Detect ();
CommonSet ();
	
	Dec.gameObject.SetActive (true);

	Dec.position = SpotPosition;
	Dec.rotation = SpotRotation;
	Dec.Translate ((-Dec.forward) * 0.3f, Space.World);
	
	RenderTexture TotalRen;
	Plane[] planes;
	int DeafaultLayer ;
	int ignoreLayer;
	
	
	
	float QuadSize = 0.3f * Size;
	projector.orthographicSize = QuadSize;//	by size
	QuadSize *= 2; //	by size

	QuadTransform.gameObject.SetActive (true);
	QuadTransform.parent = Dec;
	QuadTransform.localScale = new Vector3 (QuadSize, QuadSize, 1f);//	by size
	QuadTransform.localPosition = new Vector3 (0f, 0f, 1f);
	QuadTransform.localRotation = Quaternion.AngleAxis (0, new Vector3 (0f, 0f, 1f));
	
	
	projector.material = GetMaterialRestore ();			
	// Color is white, and its alpha sets how strongly the restore blends. For example, 0.5 gives a
	// half-strength restore.
	projector.material.color = new Vector4 (1f, 1f, 1f, Normalized_Alpha);
	
	newcam.orthographicSize = projector.orthographicSize;//	by size
	
	
	
	//--------------------

	
	
	RestoreContainer Restore_Container = null;
	
				planes = GeometryUtility.CalculateFrustumPlanes (newcam);
				ignoreLayer= 31;
				
				projector.gameObject.layer = 31;
				
				Renderer[] rends = TargetGameObject.GetComponentsInChildren<Renderer> ();
				for (int i = 0; i < rends.Length; i++) {				
					if (rends [i].GetComponent<IgnoreUVPaint> () == null) {
						//check visible
						if (GeometryUtility.TestPlanesAABB (planes, rends [i].bounds)) {
							//----------------
		Restore_Container = rends [i].GetComponent<RestoreContainer> ();

							//----------------
							DeafaultLayer = rends [i].gameObject.layer;
							ignoreLayer--;
							rends [i].gameObject.layer = ignoreLayer;
							projector.ignoreLayers = ~(1 << ignoreLayer);
							newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);
							
							if (Restore_Container != null) {

							if (rends [i].materials.Length == 1) {
								Shader oldShader = rends [i].material.shader;
							rends [i].material.shader = EmptyShader;
							
						
							TotalRen = new RenderTexture (rends [i].material.mainTexture.width, rends [i].material.mainTexture.height, 24, UnityEngine.RenderTextureFormat.Default);
							TotalRen.name = "TotalRen";
							TotalRen.wrapMode = TextureWrapMode.Repeat;

							QuadRenderer.material.mainTexture = rends [i].material.mainTexture;
							projector.material.SetTexture ("_Dec", Decal);
							// _OrigTex is the container's saved texture for this material index,
							// and the current texture stays on the quad.
							projector.material.SetTexture ("_OrigTex", Restore_Container.Textures [0]);
		
							newcam.targetTexture = TotalRen;
							newcam.Render ();

							if (rends [i].material.mainTexture.name.Equals ("TotalRen") || rends [i].material.mainTexture.name.Equals ("TotalFor"))
								Destroy (rends [i].material.mainTexture);			

							rends [i].material.mainTexture = TotalRen;
							
							rends [i].material.shader = oldShader;
							
						} else {
							List<Shader> shaders = new List<Shader> ();
							for (int k = 0; k < rends [i].materials.Length; k++) {
								shaders.Add (rends [i].materials [k].shader);
							}
			
							for (int j = 0; j < rends [i].materials.Length; j++) {
				
							Shader oldShader = rends [i].materials [j].shader;
							rends [i].materials [j].shader = EmptyShader;
				
							for (int k = 0; k < rends [i].materials.Length; k++) {				
								if (rends [i].materials [k] != rends [i].materials [j]) {
									rends [i].materials [k].shader = IgnoreProjector;
								}
							}
				
							TotalRen = new RenderTexture (rends [i].materials [j].mainTexture.width, rends [i].materials [j].mainTexture.height, 24, UnityEngine.RenderTextureFormat.Default);
							TotalRen.name = "TotalRen";
							TotalRen.wrapMode = TextureWrapMode.Repeat;

							QuadRenderer.material.mainTexture = rends [i].materials [j].mainTexture;
							projector.material.SetTexture ("_Dec", Decal);
							// Each material index reads its own saved texture, so the order of
							// Textures must match the material order.
							projector.material.SetTexture ("_OrigTex", Restore_Container.Textures [j]);

							newcam.targetTexture = TotalRen;
							newcam.Render ();

							if (rends [i].materials [j].mainTexture.name.Equals ("TotalRen") || rends [i].materials [j].mainTexture.name.Equals ("TotalFor"))
								Destroy (rends [i].materials [j].mainTexture);			
					
							//save result
							rends [i].materials [j].mainTexture = TotalRen;
						
							rends [i].materials [j].shader = oldShader;	

// !TwoSided	restore		
							for (int k = 0; k < rends [i].materials.Length; k++) {
								rends [i].materials [k].shader = shaders [k];
							}	
						}
					}
				
			}
			newcam.enabled = false;
					rends [i].gameObject.layer = DeafaultLayer;
				
			}		
		}
	}	
	
			//	==============end loop===========
		
		QuadRenderer.material.mainTexture = null;
	projector.material = null;
	newcam.targetTexture = null;
	Dec.gameObject.SetActive (false);
}






#endregion




//----------------------------build RESTORE functions
public static void Restore (GameObject TargetGameObject, Vector3 SpotPosition, Quaternion SpotRotation, Texture2D Decal, params UVPaint_Options[] Options)
{
// Painting brush for the restore shader: where the decal lands, each material's texture for the
// current property blends back toward the texture stored in its RestoreContainer.
Detect ();
CommonSet ();
	
	Dec.gameObject.SetActive (true);

	Dec.position = SpotPosition;
	Dec.rotation = SpotRotation;
	Dec.Translate ((-Dec.forward) * 0.3f, Space.World);
	
	RenderTexture TotalRen;
	Plane[] planes;
	int DeafaultLayer ;
	int ignoreLayer;
	
	
	
	// Size comes from the DecalSize option, 1 by default. The result is the same 0.3 and 0.6
	// geometry as Create.
	float QuadSize = 0.3f * Decal_Size;
	projector.orthographicSize = QuadSize;//	by size
	QuadSize *= 2; //	by size

	QuadTransform.gameObject.SetActive (true);
	QuadTransform.parent = Dec;
	QuadTransform.localScale = new Vector3 (QuadSize, QuadSize, 1f);//	by size
	QuadTransform.localPosition = new Vector3 (0f, 0f, 1f);
	QuadTransform.localRotation = Quaternion.AngleAxis (0, new Vector3 (0f, 0f, 1f));
	
	
	projector.material = GetMaterialRestore ();			
	
	// Written only when the restore shader has a _DeepAngle property.
	if(projector.material.HasProperty("_DeepAngle")) projector.material.SetFloat ("_DeepAngle", Normalized_Deep_Alpha);
	// Only the alpha of the DecalColor option is used. The RGB channels are fixed at white.
	projector.material.color = new Vector4 (1f, 1f, 1f, Decal_Color.a);

	newcam.orthographicSize = projector.orthographicSize;//	by size
	

	//--------------------
	RestoreContainer Restore_Container = null;

		planes = GeometryUtility.CalculateFrustumPlanes (newcam);
		ignoreLayer= 31;
		
		projector.gameObject.layer = 31;		
		Renderer[] rends = TargetGameObject.GetComponentsInChildren<Renderer> ();
//decal to shadow projection needs
	newcam.cullingMask = -1;
		newcam.targetTexture = depth_Texture;
		newcam.Render ();
		Matrix4x4 m = texMatrix * newcam.projectionMatrix * newcam.worldToCameraMatrix;
		Shader.SetGlobalMatrix ("_ShadowProjectionMatrix", m);
		Shader.SetGlobalTexture ("_ShadowMapTex", depth_Texture); 
				Material [] mats = null;
				for (int i = 0; i < rends.Length; i++) {				
					if (rends [i].GetComponent<IgnoreUVPaint> () == null) {
						//check visible
						if (GeometryUtility.TestPlanesAABB (planes, rends [i].bounds)) {
							//----------------
							Restore_Container = rends [i].GetComponent<RestoreContainer> ();
							//----------------
							DeafaultLayer = rends [i].gameObject.layer;
							ignoreLayer--;
							rends [i].gameObject.layer = ignoreLayer;
							projector.ignoreLayers = ~(1 << ignoreLayer);
							
							newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);
							// With Edit_As_SharedMaterial set, the material assets are edited and
							// every user of them changes. Otherwise the renderer's own material
							// instances are used.
							if(Edit_As_SharedMaterial) mats = rends [i].sharedMaterials;  else mats = rends [i].materials; 
							
							if (Restore_Container != null) {
								//---detect to use variant---
								if (mats.Length == 1) {
								//------------------
if(Restore_Container.Texture_by_Property [0].ContainsKey (Shader_Property_Name) && Restore_Container.Texture_by_Property [0][Shader_Property_Name] != null){
									Shader oldShader = mats [0].shader;
									mats [0].shader = EmptyShader;
									Texture Tex = mats [0].GetTexture (Shader_Property_Name);
									
									
									TotalRen = new RenderTexture (Tex.width, Tex.height, 24, UnityEngine.RenderTextureFormat.Default);
									TotalRen.name = "TotalRen";
									TotalRen.wrapMode = TextureWrapMode.Repeat;
									
									
									QuadRenderer.material.mainTexture = Tex;
									projector.material.SetTexture ("_Dec", Decal);
									projector.material.SetTexture ("_OrigTex", Restore_Container.Texture_by_Property [0][Shader_Property_Name]);
									// _MainTex on the projector material is set to the current
									// texture alongside _OrigTex, so the restore shader gets both.
									projector.material.SetTexture ("_MainTex", Tex);
									
									newcam.targetTexture = TotalRen;
									newcam.Render ();
									
									if (Tex.name.Equals ("TotalRen") || Tex.name.Equals ("TotalFor"))
										Destroy (Tex);			
									
									mats [0].SetTexture (Shader_Property_Name, TotalRen);
									
									mats [0].shader = oldShader;
}
								} else {
						List<Shader> shaders = new List<Shader> ();
						for (int k = 0; k < mats.Length; k++) {
							shaders.Add (mats [k].shader);
						}
			
						for (int j = 0; j < mats.Length; j++) {
				
						//---check by dictionary---	analog skip
						if(Restore_Container.Texture_by_Property [j].ContainsKey (Shader_Property_Name) && Restore_Container.Texture_by_Property [j][Shader_Property_Name] != null){
							Shader oldShader = mats [j].shader;
							mats [j].shader = EmptyShader;
						Texture Tex = mats [j].GetTexture (Shader_Property_Name);
				
							for (int k = 0; k < mats.Length; k++) {				
								if (mats [k] != mats [j]) {
									mats [k].shader = IgnoreProjector;
								}
							}			
							TotalRen = new RenderTexture (Tex.width, Tex.height, 24, UnityEngine.RenderTextureFormat.Default);
							TotalRen.name = "TotalRen";
							TotalRen.wrapMode = TextureWrapMode.Repeat;

							QuadRenderer.material.mainTexture = Tex;
							projector.material.SetTexture ("_Dec", Decal);
							projector.material.SetTexture ("_OrigTex", Restore_Container.Texture_by_Property [j][Shader_Property_Name]);
							projector.material.SetTexture ("_MainTex", Tex);

							newcam.targetTexture = TotalRen;
							newcam.Render ();

							if (Tex.name.Equals ("TotalRen") || Tex.name.Equals ("TotalFor"))
								Destroy (Tex);			
					
							//save result
							mats [j].SetTexture (Shader_Property_Name, TotalRen);
						
							mats [j].shader = oldShader;	
						}						
					// !TwoSided	restore		
							for (int k = 0; k < mats.Length; k++) {
								mats [k].shader = shaders [k];
							}	
						}
					}
							}
					
					newcam.enabled = false;
					rends [i].gameObject.layer = DeafaultLayer;
					
				}		
		}
	}	
	
			//	==============end loop===========
		
		QuadRenderer.material.mainTexture = null;
	projector.material = null;
	newcam.targetTexture = null;
	Dec.gameObject.SetActive (false);

Reset_All_Options ();
}



/// <summary>
/// Makes the textures currently shown the new restore point, for every renderer under the target
/// that has a RestoreContainer and a stored texture for the current property. It does not call
/// Detect.
/// </summary>
public static void SaveStateForRestore (GameObject TargetGameObject,  params UVPaint_Options[] Options)
{
RestoreContainer [] RESTORE_CONTAINERS = TargetGameObject.GetComponentsInChildren <RestoreContainer> ();
Material [] mats = null;

for (int i = 0; i < RESTORE_CONTAINERS.Length; i++)
{
	Renderer REN = RESTORE_CONTAINERS [i].GetComponent <Renderer> ();

	if(Edit_As_SharedMaterial) mats = REN.sharedMaterials;  else mats = REN.materials; 
	
	for (int ii = 0; ii < mats.Length; ii++)
	{
	if(RESTORE_CONTAINERS [i].Texture_by_Property [ii].ContainsKey (Shader_Property_Name) && RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name] != null){
		Texture CurrentTexture = mats [ii].GetTexture (Shader_Property_Name);
		// The names tell how a texture was made. TotalRen is a RenderTexture from a paint,
		// TotalFor a Texture2D from FIX, and anything else is left as it is.
		if (CurrentTexture.name.Equals ("TotalRen"))
		{
			// A RenderTexture cannot be stored as a lasting snapshot here, so its pixels are read
			// into a new Texture2D while it is the active target.
			RenderTexture.active = (RenderTexture)CurrentTexture;
			Texture2D CopyTex = new Texture2D (CurrentTexture.width, CurrentTexture.height);
			CopyTex.ReadPixels (new Rect (0f, 0f, CurrentTexture.width, CurrentTexture.height), 0, 0);
			CopyTex.Apply ();
			CopyTex.name = "TotalRest";
						
			// Only a snapshot made by this method, named TotalRest, is destroyed before being
			// replaced. The original asset texture is never destroyed here.
			if(RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name].name.Equals ("TotalRest")){
				Destroy (RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name]);
			}	
			RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name] = CopyTex;
		} else if (CurrentTexture.name.Equals ("TotalFor"))
		{
			// A TotalFor texture is already a Texture2D. It is renamed and stored as is, and it
			// also stays on the material.
			CurrentTexture.name = "TotalRest";
			
			if(RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name].name.Equals ("TotalRest")){
				Destroy (RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name]);
			}	
			RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name] = CurrentTexture;
		}
	}
}
}
			Reset_All_Options ();
}


/// <summary>
/// Puts the stored texture for the current property back onto each material that has one, across
/// every RestoreContainer under the target.
/// </summary>
public static void FullRestore (GameObject TargetGameObject, params UVPaint_Options[] Options)
{
RestoreContainer [] RESTORE_CONTAINERS = TargetGameObject.GetComponentsInChildren <RestoreContainer> ();
Material [] mats = null;

for (int i = 0; i < RESTORE_CONTAINERS.Length; i++)
{
	Renderer REN = RESTORE_CONTAINERS [i].GetComponent <Renderer> ();
	
	if(Edit_As_SharedMaterial) mats = REN.sharedMaterials;  else mats = REN.materials; 
	
	for (int ii = 0; ii < mats.Length; ii++)
	{
		if(RESTORE_CONTAINERS [i].Texture_by_Property [ii].ContainsKey (Shader_Property_Name) && RESTORE_CONTAINERS [i].Texture_by_Property [ii][Shader_Property_Name] != null){
		Texture CurrentTexture = mats [ii].GetTexture (Shader_Property_Name);
		// A material already showing a TotalRest snapshot is left unchanged.
		if (!CurrentTexture.name.Equals ("TotalRest"))
		{
			// Generated textures are destroyed before being swapped out, because nothing else is
			// shown keeping them.
			if (CurrentTexture.name.Equals ("TotalFor") || CurrentTexture.name.Equals ("TotalRen"))			
				Destroy (CurrentTexture);
					
			Dictionary<string, Texture> cont = RESTORE_CONTAINERS [i].Texture_by_Property [ii];
			CurrentTexture = cont [Shader_Property_Name];
			mats [ii].SetTexture (Shader_Property_Name, CurrentTexture);
		} 		
	}
}
}
			Reset_All_Options ();
}



#region -- build function  ///
/// <summary>
/// Main painting entry. Options passed as builder calls set the static fields while the arguments
/// are evaluated, before the body runs; the Options array itself is not read. For example,
/// Create(go, p, r, tex, UVPaint.DecalSize(2), UVPaint.AngleInDegrees(45)) paints a decal twice the
/// base size, turned 45 degrees.
/// </summary>
public static void Create (GameObject TargetGameObject, Vector3 SpotPosition, Quaternion SpotRotation, Texture2D Decal, params UVPaint_Options[] Options)
{
Detect ();
CommonSet ();
Dec.gameObject.SetActive (true);

Dec.position = SpotPosition;
Dec.rotation = SpotRotation;
// Moves back 0.3 units against the facing, as in the other paint methods.
Dec.Translate ((-Dec.forward) * 0.3f, Space.World);

RenderTexture TotalRen;
Plane[] planes;
int ignoreLayer;
// Rotates about Dec's own forward axis, so the angle spins the decal in the plane it is projected
// onto.
Dec.Rotate (new Vector3 (0f,0f,Angle_in_Degrees));
float QuadSize = 0.3f * Decal_Size;
projector.orthographicSize = QuadSize;//	by size

// The TwoSided option only picks which shader WorkMaterial uses.
projector.material = GetMaterial (is_TwoSided);

if(projector.material.HasProperty("_DeepAngle")) projector.material.SetFloat ("_DeepAngle", Normalized_Deep_Alpha);

projector.material.color = Decal_Color;


newcam.orthographicSize = projector.orthographicSize;//	by size

QuadSize *= 2; //	by size

QuadTransform.gameObject.SetActive (true);
QuadTransform.parent = Dec;
QuadTransform.localScale = new Vector3 (QuadSize, QuadSize, 1f);//	by size
QuadTransform.localPosition = new Vector3 (0f, 0f, 1f);
QuadTransform.localRotation = Quaternion.AngleAxis (0, new Vector3 (0f, 0f, 1f));


	planes = GeometryUtility.CalculateFrustumPlanes (newcam);
	ignoreLayer= 31;

	projector.gameObject.layer = 31;

	Renderer[] rends = TargetGameObject.GetComponentsInChildren<Renderer> ();
	//decal to shadow projection needs
	newcam.cullingMask = -1;
	newcam.targetTexture = depth_Texture;
	newcam.Render ();
	Matrix4x4 m = texMatrix * newcam.projectionMatrix * newcam.worldToCameraMatrix;
	Shader.SetGlobalMatrix ("_ShadowProjectionMatrix", m);
	Shader.SetGlobalTexture ("_ShadowMapTex", depth_Texture); 
	Material [] mats = null;

				for (int i = 0; i < rends.Length; i++) {				
					if (rends [i].GetComponent<IgnoreUVPaint> () == null) {
						//check visible
						if (GeometryUtility.TestPlanesAABB (planes, rends [i].bounds)) {
							//----------------
							int DeafaultLayer = rends [i].gameObject.layer;
							ignoreLayer--;
							rends [i].gameObject.layer = ignoreLayer;
							projector.ignoreLayers = ~(1 << ignoreLayer);
							newcam.cullingMask = (1 << 31) | (1 << ignoreLayer);		
							// With Edit_As_SharedMaterial set, the material assets are edited and
							// every renderer sharing them changes. Otherwise the renderer's own
							// instances are painted.
							if(Edit_As_SharedMaterial) mats = rends [i].sharedMaterials;  else mats = rends [i].materials; 
							
							//---check RestoreContainer for add UVPaint_Options[] Options param---
							bool restore_container_was_added = false;
							RestoreContainer Restore_Container = rends [i].GetComponent<RestoreContainer> ();
							if (Restore_Container == null) {
								Restore_Container = rends [i].gameObject.AddComponent<RestoreContainer> ();
								restore_container_was_added = true;
							}

							
							//---detect to use variant---
							
							if (mats.Length == 1) {//only from one PC
								// A new container gets a null entry for the property, and the
								// first paint fills it. An existing container only gains the key
								// if it lacks it, so an earlier stored texture is kept.
								if (restore_container_was_added) {
									Restore_Container.Textures = new Texture [1];
									Dictionary<string, Texture> dic = new Dictionary<string,Texture>();
									dic.Add (Shader_Property_Name, null);
									Restore_Container.Texture_by_Property.Add (dic);
								} else { 
									//if restore container param is fill than search (("_MainTex") )
									if(!Restore_Container.Texture_by_Property [0].ContainsKey (Shader_Property_Name)) Restore_Container.Texture_by_Property [0].Add (Shader_Property_Name, null);
								}
								
								//---------------------------------
								
								//PC
								if(mats [0].HasProperty (Shader_Property_Name)){
									
								Shader oldShader = mats [0].shader;
								Texture Tex = mats [0].GetTexture (Shader_Property_Name);
									mats [0].shader = EmptyShader;
								
								// A missing texture is replaced by a blank 512 by 512 one and
								// assigned to the property.
								if (Tex == null) {
									Tex = new Texture2D (512, 512);
									mats [0].SetTexture (Shader_Property_Name, Tex);
								}
								
								// The stored entry is filled only while it is still null. Repeated
								// paints therefore keep the texture from before the first paint as
								// the restore source.
								if(Restore_Container.Texture_by_Property [0].ContainsKey (Shader_Property_Name) && Restore_Container.Texture_by_Property [0][Shader_Property_Name] == null){
									Restore_Container.Texture_by_Property [0][Shader_Property_Name] = Tex;			

								}		
					
								TotalRen = new RenderTexture (Tex.width, Tex.height, 24, UnityEngine.RenderTextureFormat.Default);
								TotalRen.name = "TotalRen";
								TotalRen.wrapMode = TextureWrapMode.Repeat;

								QuadRenderer.material.mainTexture = Tex;
								projector.material.SetTexture ("_Dec", Decal);

								newcam.targetTexture = TotalRen;
								newcam.Render ();
					
								// Destroying happens after the render, so the old generated
								// texture has already been drawn into TotalRen.
								if (Tex.name.Equals ("TotalRen") || Tex.name.Equals ("TotalFor"))
									Destroy (Tex);			
					
							//save result
							mats [0].SetTexture (Shader_Property_Name, TotalRen);
							mats [0].shader = oldShader;								
	
								//if have shader property Shader_Property_Name add to Shader_Propeties
								if(!Shader_Propeties.Contains( Shader_Property_Name) ){
								Shader_Propeties.Add (Shader_Property_Name);
								}							

							}
						} else {//several materials
					
						// With several materials, the container gets one dictionary per material
						// index. Restore, SaveStateForRestore and FullRestore read them by that
						// same index.
						if (restore_container_was_added)	Restore_Container.Textures = new Texture [mats.Length];

								if (restore_container_was_added) {
									for(int n = 0; n < mats.Length; n++)
									{
									Dictionary<string, Texture> dic = new Dictionary<string,Texture>();
									dic.Add (Shader_Property_Name, null);
									Restore_Container.Texture_by_Property.Add (dic);
									}
								} else { 
									//if restore container param is fill than search (("_MainTex") )
									for(int n = 0; n < mats.Length; n++)
									{
									if(!Restore_Container.Texture_by_Property [n].ContainsKey (Shader_Property_Name)) Restore_Container.Texture_by_Property [n].Add (Shader_Property_Name, null);
									}
								}								
								
								
						//---------------------------		
						
						
						//	fill all textures
						List<Shader> shaders = new List<Shader> ();
						for (int k = 0; k < mats.Length; k++) {
							shaders.Add (mats [k].shader);
						}
			
						for (int j = 0; j < mats.Length; j++) {
				
						//---check by dictionary---
						if(mats [j].HasProperty (Shader_Property_Name)){
							
						Shader oldShader = mats [j].shader;
							
						Texture Tex = mats [j].GetTexture (Shader_Property_Name);
			
							mats [j].shader = EmptyShader;
				
							for (int k = 0; k < mats.Length; k++) {				
								if (mats [k] != mats [j]) {
									mats [k].shader = IgnoreProjector;
								}
							}

							if (Tex == null) {
								Tex = new Texture2D (512, 512);
								mats [j].SetTexture (Shader_Property_Name, Tex);
							}	
							
							// As with a single material, only a null entry takes the current
							// texture as the restore source.
							if(Restore_Container.Texture_by_Property [j].ContainsKey (Shader_Property_Name) && Restore_Container.Texture_by_Property [j][Shader_Property_Name] == null){
								Restore_Container.Texture_by_Property [j][Shader_Property_Name] = Tex;			
								
							}




							TotalRen = new RenderTexture (Tex.width, Tex.height, 24, UnityEngine.RenderTextureFormat.Default);
							TotalRen.name = "TotalRen";
							TotalRen.wrapMode = TextureWrapMode.Repeat;

							QuadRenderer.material.mainTexture = Tex;
							projector.material.SetTexture ("_Dec", Decal);

							newcam.targetTexture = TotalRen;
							newcam.Render ();

							if (Tex.name.Equals ("TotalRen") || Tex.name.Equals ("TotalFor"))
								Destroy (Tex);			
					
							//save result
							mats [j].SetTexture (Shader_Property_Name, TotalRen);
						
							mats [j].shader = oldShader;	

// !TwoSided	restore		
							for (int k = 0; k < mats.Length; k++) {
								mats [k].shader = shaders [k];
							}	
								//if have shader property Shader_Property_Name add to Shader_Propeties
							if(!Shader_Propeties.Contains( Shader_Property_Name) ){
								Shader_Propeties.Add (Shader_Property_Name);
							}	

						}
					}
				}
				
				newcam.enabled = false;
							// The renderer goes back to its original layer. The layer counter
							// keeps decreasing, so the next renderer gets a fresh layer.
							rends [i].gameObject.layer = DeafaultLayer;
				}				
		}
	}	
	
//	==============end loop===========
QuadRenderer.material.mainTexture = null;
	projector.material = null;
	newcam.targetTexture = null;
	Dec.gameObject.SetActive (false);
	//reset options
Reset_All_Options ();	
}


/// <summary>
/// Options live in static fields, so they must be reset after each call or they leak into the next
/// one.
/// </summary>
static void Reset_All_Options ()
{
Decal_Size= 1;
is_TwoSided = false;
Angle_in_Degrees = 0;
Decal_Color = Color.white;
Normalized_Alpha = 1;
Shader_Property_Name = "_MainTex";
Edit_As_SharedMaterial = false;
Normalized_Deep_Alpha = 0.5f;
AlphaStarted = false;
}
//-------------options
static UVPaint_Options option = new UVPaint_Options ();
static float Decal_Size = 1;
static bool is_TwoSided = false;
static float Angle_in_Degrees = 0;
static Color Decal_Color = Color.white;
static float Normalized_Alpha= 1;
static string Shader_Property_Name = "_MainTex";

static bool Edit_As_SharedMaterial = false;

	/// <summary>
	/// Each builder writes its static field at once. If the same option is passed twice, the later
	/// argument wins.
	/// </summary>
	public static UVPaint_Options DecalSize (float Value) {Decal_Size = Value; return option;}
	public static UVPaint_Options isTwoSided (bool Value) {is_TwoSided = Value; return option;}
	public static UVPaint_Options AngleInDegrees (float Value) {Angle_in_Degrees = Value; return option;}
	public static UVPaint_Options ShaderPropertyName (string Value) {Shader_Property_Name = Value; return option;}
	public static UVPaint_Options EditAsSharedMaterial (bool Value) {Edit_As_SharedMaterial = Value; return option;}
	
	public static UVPaint_Options Normalized_DeepAlpha (float Value) {Normalized_Deep_Alpha = Value; return option;}
	
	public static UVPaint_Options DecalColor (Color Value)
	{
		// After NormalizedAlpha, the new color's alpha is scaled. NormalizedAlpha(0.5) followed by
		// DecalColor with alpha 0.8 gives 0.4.
		if (AlphaStarted) {
			Value.a = Value.a * Normalized_Alpha;
		}
		Decal_Color = Value; return option;
	}
	public static UVPaint_Options NormalizedAlpha (float Value) 
	{
		AlphaStarted = true;
		// Scales the color that is already set and marks the scale for later colors. DecalColor
		// with alpha 0.8 followed by NormalizedAlpha(0.5) also gives 0.4, and calling
		// NormalizedAlpha(0.5) twice on alpha 1 gives 0.25.
		Decal_Color.a = Decal_Color.a * Value;
		Normalized_Alpha = Value; return option;
	}
#endregion
}
}
