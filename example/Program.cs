// The start. The engine is not here, so this does the host's part: it builds the scene that the
// engine would load, calls the scripts as a game script would, and sends the pause message.
using System;
using System.IO;
using evteRio;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Each texture gets a new material on the shader of the primitive's default material, so a
	/// slot never shares the one default material that every primitive starts with.
	/// </summary>
	static GameObject Cube (string name, Vector3 position, params Texture2D[] textures)
	{
		GameObject go = GameObject.CreatePrimitive (PrimitiveType.Cube);
		go.name = name;
		go.transform.position = position;
		Shader shader = go.GetComponent<Renderer> ().sharedMaterials[0].shader;
		Material[] slots = new Material[textures.Length];
		for (int i = 0; i < slots.Length; i++)
			slots[i] = new Material (shader) { mainTexture = textures[i] };
		go.GetComponent<Renderer> ().sharedMaterials = slots;
		return go;
	}

	static void Show (string step, params Renderer[] renderers)
	{
		Console.WriteLine (step);
		foreach (Renderer r in renderers)
			for (int i = 0; i < r.sharedMaterials.Length; i++) {
				Texture t = r.sharedMaterials[i].mainTexture;
				Console.WriteLine ($"  {r.name} slot {i}: {t.name} {t.width}x{t.height}");
			}
	}

	static int Main (string[] args)
	{
		if (args.Length != 1) {
			Console.Error.WriteLine ("usage: example FOLDER (where FIX writes the PNG files)");
			return 2;
		}
		// Target gets two slots of different sizes and Side gets one. Side is parented to Target,
		// so each step shows how far a call on Target reaches into its child.
		GameObject target = Cube ("Target", Vector3.zero, new Texture2D (256, 128) { name = "bricks" }, new Texture2D (64, 64) { name = "trim" });
		GameObject side = Cube ("Side", new Vector3 (1.5f, 0f, 0f), new Texture2D (128, 128) { name = "wood" });
		side.transform.parent = target.transform;
		Texture2D decal = new Texture2D (32, 32) { name = "decal" };
		Renderer[] renderers = { target.GetComponent<Renderer> (), side.GetComponent<Renderer> () };
		Vector3 spot = new Vector3 (0f, 0f, -1f);
		Show ("Scene", renderers);

		UVPaint.Create (target, spot, Quaternion.identity, decal, UVPaint.DecalSize (10f), UVPaint.DecalColor (new Color (1f, 0.2f, 0.2f, 0.8f)), UVPaint.NormalizedAlpha (0.5f));
		Show ("Create (size 10, colour, alpha 0.5)", renderers);
		UVPaint.Restore (target, spot, Quaternion.identity, decal);
		Show ("Restore over Target only", renderers);
		UVPaint.SaveStateForRestore (target);
		Show ("SaveStateForRestore", renderers);
		UVPaint.FullRestore (target);
		Show ("FullRestore", renderers);
		UVPaint.Create (target, spot, Quaternion.identity, decal, UVPaint.DecalSize (10f));
		Show ("Create again", renderers);

		// FindObjectsOfType sees only active objects. Each FixRenDec found gets the pause message
		// the host would send when the application pauses.
		foreach (UnityEngine.Object fix in UnityEngine.Object.FindObjectsOfType (typeof (FixRenDec)))
			((FixRenDec)fix).gameObject.SendMessage ("OnApplicationPause");
		Show ("OnApplicationPause sent to fixalldec", renderers);

		// FIX writes into the folder, so it must exist first. The listing afterwards shows each
		// PNG written.
		Directory.CreateDirectory (args[0]);
		foreach (Renderer r in renderers)
			UVPaint.FIX (r, args[0]);
		Show ("FIX into " + args[0], renderers);
		foreach (string file in Directory.GetFiles (args[0], "*.png"))
			Console.WriteLine ("  wrote " + file);
		return 0;
	}
}
