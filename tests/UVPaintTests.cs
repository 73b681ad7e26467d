using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using evteRio;
using UnityEngine;
using Xunit;

// UVPaint keeps its state in statics, as on the engine's one main thread.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class UVPaintTests : IDisposable
{
	/// <summary>
	/// One unit in front of a cube at the origin, on the negative z side.
	/// </summary>
	static readonly Vector3 Spot = new Vector3 (0f, 0f, -1f);
	static readonly Texture2D Decal = new Texture2D (8, 8);
	/// <summary>
	/// Destroying each of these also kills its children, since the stub's GameObject.Kill walks the
	/// scene for them.
	/// </summary>
	readonly List<GameObject> made = new List<GameObject> ();
	// A copy of the projector material as each paint's render was given it.
	readonly List<Material> given = new List<Material> ();

	public UVPaintTests () { Camera.onPreRender += Record; }

	public void Dispose ()
	{
		Camera.onPreRender -= Record;
		made.ForEach (UnityEngine.Object.Destroy);
	}

	void Record (Camera cam)
	{
		// Other renders are skipped. The copy constructor copies the value table, so later changes
		// to the projector material leave the recorded copy as it was.
		if (cam.targetTexture.name == "TotalRen")
			given.Add (new Material (cam.GetComponent<Projector> ().material));
	}

	// A cube at x with one slot a texture, each slot with a material of its own.
	GameObject Cube (float x, params Texture[] textures)
	{
		GameObject go = GameObject.CreatePrimitive (PrimitiveType.Cube);
		go.transform.position = new Vector3 (x, 0f, 0f);
		Shader standard = go.GetComponent<Renderer> ().sharedMaterials[0].shader;
		go.GetComponent<Renderer> ().sharedMaterials = textures.Select (t => new Material (standard) { mainTexture = t }).ToArray ();
		made.Add (go);
		return go;
	}

	/// <summary>
	/// The name lets asserts tell an original from a paint: Tex (16, 16) is named "orig16", and a
	/// painted slot reads "TotalRen".
	/// </summary>
	static Texture2D Tex (int width, int height) => new Texture2D (width, height) { name = "orig" + width };

	static void Paint (GameObject target, params UVPaint_Options[] options) => UVPaint.Create (target, Spot, Quaternion.identity, Decal, options);

	static Texture Slot (GameObject go, int slot) => go.GetComponent<Renderer> ().sharedMaterials[slot].mainTexture;

	/// <summary>
	/// The list is indexed by material slot, then by shader property name.
	/// </summary>
	static Texture Original (GameObject go, int slot) => go.GetComponent<RestoreContainer> ().Texture_by_Property[slot]["_MainTex"];

	[Fact]
	public void CreatePaintsEachSlotAndKeepsTheFirstOriginal ()
	{
		Texture2D wide = Tex (256, 128), small = Tex (64, 64);
		GameObject cube = Cube (0f, wide);
		GameObject child = Cube (0.2f, small);
		child.transform.parent = cube.transform;
		cube.layer = 3;
		Shader shader = cube.GetComponent<Renderer> ().sharedMaterials[0].shader;

		Paint (cube);

		RenderTexture first = Slot (cube, 0) as RenderTexture;
		// The render texture takes the size of the original it replaces, 256 by 128 here.
		Assert.Equal (("TotalRen", 256, 128), (first.name, first.width, first.height));
		// The child is painted too, though only the parent was passed.
		Assert.Equal ("TotalRen", Slot (child, 0).name);
		Assert.Same (wide, Original (cube, 0));
		// Only the parent's one slot is stored in the parent's container.
		Assert.Single (cube.GetComponent<RestoreContainer> ().Texture_by_Property);
		Assert.Same (shader, cube.GetComponent<Renderer> ().sharedMaterials[0].shader);
		Assert.Equal (3, cube.layer);
		// A paint leaves a scene object named fixalldec that carries a FixRenDec.
		Assert.Contains (UnityEngine.Object.FindObjectsOfType (typeof (FixRenDec)), f => ((FixRenDec)f).gameObject.name == "fixalldec");

		Paint (cube);

		// A second paint replaces the render texture and destroys the first, so first converts to
		// false, but the stored original stays the first texture.
		Assert.NotSame (first, Slot (cube, 0));
		Assert.False (first);
		Assert.Same (wide, Original (cube, 0));
	}

	[Fact]
	public void CreateLeavesIgnoredAndFarRenderersAndBlanksEmptySlots ()
	{
		// The second slot has a material with no texture.
		GameObject cube = Cube (0f, Tex (32, 32), null);
		GameObject ignored = Cube (0f, Tex (16, 16));
		ignored.AddComponent<IgnoreUVPaint> ();
		GameObject far = Cube (5f, Tex (16, 16));
		ignored.transform.parent = far.transform.parent = cube.transform;
		// Reading materials gives the renderer its own instances, so these are the very materials
		// UVPaint edits and watch can read their shaders mid-paint.
		Material[] slots = cube.GetComponent<Renderer> ().materials;
		Shader standard = slots[0].shader;
		List<string> shown = new List<string> ();
		Camera.CameraCallback watch = cam => {
			if (cam.targetTexture.name == "TotalRen")
				shown.Add (string.Join (" ", slots.Select (m => m.shader.name)));
		};
		Camera.onPreRender += watch;

		Paint (cube);

		Camera.onPreRender -= watch;
		// Each of the two renders sees one slot on evteRio/emptyShader and the other on
		// evteRio/Ign, swapped for the second, and every slot has the standard shader again
		// afterwards.
		Assert.Equal (new[] { "evteRio/emptyShader evteRio/Ign", "evteRio/Ign evteRio/emptyShader" }, shown);
		Assert.All (slots, m => Assert.Same (standard, m.shader));
		// The empty slot is stored as a 512 by 512 original.
		Assert.Equal ((512, 512), (Original (cube, 1).width, Original (cube, 1).height));
		Assert.Equal ("orig16", Slot (ignored, 0).name);
		// A child marked IgnoreUVPaint and a child five units away both keep their own texture,
		// and the far one gets no RestoreContainer.
		Assert.Equal ("orig16", Slot (far, 0).name);
		Assert.Null (far.GetComponent<RestoreContainer> ());
	}

	[Fact]
	public void RestoreRepaintsPaintedSlotsWithTheStoredOriginal ()
	{
		Texture2D wide = Tex (256, 128), small = Tex (64, 64);
		GameObject cube = Cube (0f, wide, small);
		GameObject unpainted = Cube (0f, Tex (16, 16));
		Paint (cube);
		Texture painted = Slot (cube, 1);
		// Parented only after the paint, so it has no stored original and Restore leaves it alone.
		unpainted.transform.parent = cube.transform;
		// Clearing here leaves only the renders that Restore makes.
		given.Clear ();

		UVPaint.Restore (cube, Spot, Quaternion.identity, Decal);

		Assert.Equal (("TotalRen", "TotalRen"), (Slot (cube, 0).name, Slot (cube, 1).name));
		Assert.NotSame (painted, Slot (cube, 1));
		// Each slot is rendered again with its stored original as _OrigTex, in slot order.
		Assert.Equal (new Texture[] { wide, small }, given.Select (m => m.GetTexture ("_OrigTex")));
		Assert.Equal ("orig16", Slot (unpainted, 0).name);
	}

	[Fact]
	public void SaveStateForRestoreStoresACopyOfThePaint ()
	{
		GameObject cube = Cube (0f, Tex (256, 128));
		Paint (cube);
		UVPaint.SaveStateForRestore (cube);
		Texture saved = Original (cube, 0);
		// SaveStateForRestore stores a Texture2D named TotalRest in place of the original, sized
		// like the paint.
		Assert.Equal (("TotalRest", 256, 128), (saved.name, saved.width, saved.height));
		Assert.IsType<Texture2D> (saved);

		Paint (cube);
		UVPaint.SaveStateForRestore (cube);

		Assert.NotSame (saved, Original (cube, 0));
		// Saving again replaces that copy and destroys the older one.
		Assert.False (saved);
	}

	[Fact]
	public void FullRestoreShowsTheOriginalsAgain ()
	{
		Texture2D wide = Tex (256, 128), small = Tex (64, 64);
		GameObject cube = Cube (0f, wide, small);
		Paint (cube);
		Texture painted = Slot (cube, 1);

		UVPaint.FullRestore (cube);

		// The originals are put back in their slots and the render texture is destroyed.
		Assert.Same (wide, Slot (cube, 0));
		Assert.Same (small, Slot (cube, 1));
		Assert.False (painted);
	}

	[Fact]
	public void FixBakesEachSlotIntoASquareTexture ()
	{
		GameObject cube = Cube (0f, Tex (256, 128));
		Paint (cube);

		UVPaint.FIX (cube.GetComponent<Renderer> ());

		Texture baked = Slot (cube, 0);
		Assert.IsType<Texture2D> (baked);
		// With no path, FIX swaps the render texture for a square Texture2D as wide as it: 256 by
		// 128 becomes 256 by 256.
		Assert.Equal (("TotalFor", 256, 256), (baked.name, baked.width, baked.height));
	}

	[Fact]
	public void FixWithAPathWritesOnePngASlot ()
	{
		GameObject cube = Cube (0f, Tex (256, 128), Tex (64, 32));
		cube.name = "Box";
		string folder = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ());
		Directory.CreateDirectory (folder);
		Paint (cube);

		UVPaint.FIX (cube.GetComponent<Renderer> (), folder);

		// One file per slot, named after the object, the property and the slot index.
		Assert.Equal (new[] { "Box_MainTex0.png", "Box_MainTex1.png" }, Directory.GetFiles (folder).Select (Path.GetFileName).OrderBy (n => n));
		foreach ((string file, int width) in new[] { ("Box_MainTex0.png", 256), ("Box_MainTex1.png", 64) }) {
			byte[] png = File.ReadAllBytes (Path.Combine (folder, file));
			Assert.Equal (new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take (4));
			// Bytes 16 to 23 are the big-endian width and height of the PNG header. Both equal the
			// width, so the 64 by 32 slot is written as 64 by 64.
			Assert.Equal (new byte[] { 0, 0, (byte)(width >> 8), (byte)width, 0, 0, (byte)(width >> 8), (byte)width }, png.Skip (16).Take (8));
		}
		Assert.Equal ("TotalFor", Slot (cube, 1).name);
		Directory.Delete (folder, true);
	}

	[Fact]
	public void FixRenDecBakesOnPauseOncePerPaint ()
	{
		// A renderer whose only slot holds no material is in the scene while the pause message
		// goes out.
		Cube (5f).GetComponent<Renderer> ().sharedMaterials = new Material[1];
		GameObject cube = Cube (0f, Tex (32, 32));
		Paint (cube);
		GameObject host = ((FixRenDec)UnityEngine.Object.FindObjectsOfType (typeof (FixRenDec)).Single ()).gameObject;

		host.SendMessage ("OnApplicationPause");

		Assert.Equal ("TotalFor", Slot (cube, 0).name);
		RenderTexture later = new RenderTexture (32, 32, 24, RenderTextureFormat.Default) { name = "TotalRen" };
		// The getter copies the array but not the materials, so this changes the renderer's own
		// slot.
		cube.GetComponent<Renderer> ().sharedMaterials[0].mainTexture = later;
		host.SendMessage ("OnApplicationFocus");
		host.SendMessage ("OnApplicationPause");
		// Focus and then pause, with no paint in between, bake nothing, so the texture set by hand
		// stays.
		Assert.Same (later, Slot (cube, 0));

		Paint (cube);
		// After a new paint, focus alone bakes again.
		host.SendMessage ("OnApplicationFocus");

		Assert.Equal ("TotalFor", Slot (cube, 0).name);
	}

	[Fact]
	public void DeprecatedCreateAndRestoreKeepTheOriginalInTextures ()
	{
		Texture2D wide = Tex (256, 128);
		GameObject cube = Cube (0f, wide);

		UVPaint.Create (cube, Spot, Quaternion.identity, Decal, false, 1f, Color.white);

		Assert.Equal ("TotalRen", Slot (cube, 0).name);
		// The bool, float and Color overload keeps the original in the Textures list.
		Assert.Same (wide, cube.GetComponent<RestoreContainer> ().Textures[0]);
		given.Clear ();

		UVPaint.Restore (cube, Spot, Quaternion.identity, Decal, 1f, 0.5f);

		Assert.Same (wide, given.Single ().GetTexture ("_OrigTex"));
		// The last argument of this Restore overload becomes the alpha of the colour given to the
		// render.
		Assert.Equal (0.5f, given.Single ().color.a);
	}

	[Fact]
	public void EditAsSharedMaterialPaintsTheSharedMaterialAndResets ()
	{
		GameObject cube = Cube (0f, Tex (32, 32));
		Material shared = cube.GetComponent<Renderer> ().sharedMaterials[0];
		GameObject other = Cube (5f);
		// Both renderers now hold the same Material object.
		other.GetComponent<Renderer> ().sharedMaterials = new[] { shared };

		Paint (cube, UVPaint.EditAsSharedMaterial (true));

		Assert.Equal ("TotalRen", Slot (other, 0).name);
		// With EditAsSharedMaterial the shared material itself is painted, so other shows the
		// paint and cube keeps that material.
		Assert.Same (shared, cube.GetComponent<Renderer> ().sharedMaterials[0]);

		Paint (cube);

		// The option lasts for one call: the next plain paint gives cube a material of its own
		// again.
		Assert.NotSame (shared, cube.GetComponent<Renderer> ().sharedMaterials[0]);
		Assert.Equal ("TotalRen", Slot (cube, 0).name);
	}

	[Fact]
	public void ShaderPropertyNamePaintsThatPropertyAndSkipsSlotsWithoutIt ()
	{
		Texture2D main = Tex (32, 32), detail = Tex (64, 64), plain = Tex (16, 16);
		GameObject cube = Cube (0f, main, plain);
		// The getter returns the renderer's own Material objects, so this sets _DetailTex on slot
		// 0 only. The standard shader declares only _Color and _MainTex, so slot 1 has no such
		// property.
		cube.GetComponent<Renderer> ().sharedMaterials[0].SetTexture ("_DetailTex", detail);

		Paint (cube, UVPaint.ShaderPropertyName ("_DetailTex"));

		Material[] slots = cube.GetComponent<Renderer> ().sharedMaterials;
		Assert.Equal (("TotalRen", 64), (slots[0].GetTexture ("_DetailTex").name, slots[0].GetTexture ("_DetailTex").width));
		Assert.Same (main, slots[0].mainTexture);
		Assert.Same (plain, slots[1].mainTexture);
		Assert.False (slots[1].HasProperty ("_DetailTex"));

		Paint (cube);

		// Without the option, the next paint goes back to _MainTex.
		Assert.Equal ("TotalRen", Slot (cube, 1).name);
	}

	[Fact]
	public void DecalAlphaIsAppliedOnceForThatCallAlone ()
	{
		GameObject cube = Cube (0f, Tex (32, 32));
		Color color = new Color (1f, 0f, 0f, 0.8f);
		Paint (cube, UVPaint.DecalColor (color));
		Paint (cube, UVPaint.NormalizedAlpha (0.5f));
		Paint (cube, UVPaint.DecalColor (color), UVPaint.NormalizedAlpha (0.5f));
		Paint (cube, UVPaint.NormalizedAlpha (0.5f), UVPaint.DecalColor (color));
		Paint (cube, UVPaint.DecalColor (color));
		Paint (cube, UVPaint.NormalizedAlpha (0.5f));

		// Colour alone gives 0.8 and NormalizedAlpha alone 0.5. Both together, in either order,
		// give 0.8 × 0.5 = 0.4. The last two calls match the first two, so neither option carries
		// over. Rounding to four places absorbs float error.
		Assert.Equal (new[] { 0.8f, 0.5f, 0.4f, 0.4f, 0.8f, 0.5f }, given.Select (m => MathF.Round (m.color.a, 4)));
	}
}
