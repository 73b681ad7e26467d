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
	static readonly Vector3 Spot = new Vector3 (0f, 0f, -1f);
	static readonly Texture2D Decal = new Texture2D (8, 8);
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

	static Texture2D Tex (int width, int height) => new Texture2D (width, height) { name = "orig" + width };

	static void Paint (GameObject target, params UVPaint_Options[] options) => UVPaint.Create (target, Spot, Quaternion.identity, Decal, options);

	static Texture Slot (GameObject go, int slot) => go.GetComponent<Renderer> ().sharedMaterials[slot].mainTexture;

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
		Assert.Equal (("TotalRen", 256, 128), (first.name, first.width, first.height));
		Assert.Equal ("TotalRen", Slot (child, 0).name);
		Assert.Same (wide, Original (cube, 0));
		Assert.Single (cube.GetComponent<RestoreContainer> ().Texture_by_Property);
		Assert.Same (shader, cube.GetComponent<Renderer> ().sharedMaterials[0].shader);
		Assert.Equal (3, cube.layer);
		Assert.Contains (UnityEngine.Object.FindObjectsOfType (typeof (FixRenDec)), f => ((FixRenDec)f).gameObject.name == "fixalldec");

		Paint (cube);

		Assert.NotSame (first, Slot (cube, 0));
		Assert.False (first);
		Assert.Same (wide, Original (cube, 0));
	}

	[Fact]
	public void CreateLeavesIgnoredAndFarRenderersAndBlanksEmptySlots ()
	{
		GameObject cube = Cube (0f, Tex (32, 32), null);
		GameObject ignored = Cube (0f, Tex (16, 16));
		ignored.AddComponent<IgnoreUVPaint> ();
		GameObject far = Cube (5f, Tex (16, 16));
		ignored.transform.parent = far.transform.parent = cube.transform;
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
		Assert.Equal (new[] { "evteRio/emptyShader evteRio/Ign", "evteRio/Ign evteRio/emptyShader" }, shown);
		Assert.All (slots, m => Assert.Same (standard, m.shader));
		Assert.Equal ((512, 512), (Original (cube, 1).width, Original (cube, 1).height));
		Assert.Equal ("orig16", Slot (ignored, 0).name);
		Assert.Equal ("orig16", Slot (far, 0).name);
		Assert.Null (far.GetComponent<RestoreContainer> ());
	}
}
