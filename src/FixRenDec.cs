using UnityEngine;
namespace evteRio
{
	public class FixRenDec : MonoBehaviour
	{
		/// <summary>
		/// Static, so the repair pass runs at most once per run across every FixRenDec instance,
		/// whichever callback fires first.
		/// </summary>
		public static bool Fixed;
		private void OnApplicationPause()
		{
			if (!FixRenDec.Fixed)
			{
				Renderer[] renderers = Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];
				for (int i = 0; i < renderers.Length; i++)
				{
					bool fixCalled = false;
					for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
					{
						// An empty material slot is skipped; only textures named exactly
						// "TotalRen" are treated as painted.
						if (renderers[i].sharedMaterials[j] && renderers[i].sharedMaterials[j].mainTexture && renderers[i].sharedMaterials[j].mainTexture.name.Equals("TotalRen"))
						{
							// fixCalled keeps FIX to one call per renderer even when several of its
							// materials show the painted texture.
							if (!fixCalled)
							{
								UVPaint.FIX(renderers[i]);
								fixCalled = true;
							}
						}
					}
				}
				// Set after the scan, so a later pause or focus event skips it.
				FixRenDec.Fixed = true;
			}
		}
		private void OnApplicationFocus()
		{
			// Same pass as on pause; both callbacks share the one Fixed flag.
			if (!FixRenDec.Fixed)
			{
				Renderer[] renderers = Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];
				for (int i = 0; i < renderers.Length; i++)
				{
					bool fixCalled = false;
					for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
					{
						if (renderers[i].sharedMaterials[j] && renderers[i].sharedMaterials[j].mainTexture && renderers[i].sharedMaterials[j].mainTexture.name.Equals("TotalRen"))
						{
							if (!fixCalled)
							{
								UVPaint.FIX(renderers[i]);
								fixCalled = true;
							}
						}
					}
				}
				FixRenDec.Fixed = true;
			}
		}
	}
}
