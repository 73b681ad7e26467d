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
				Renderer[] array = Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];
				for (int i = 0; i < array.Length; i++)
				{
					bool flag = false;
					for (int j = 0; j < array[i].sharedMaterials.Length; j++)
					{
						// An empty material slot is skipped; only textures named exactly
						// "TotalRen" are treated as painted.
						if (array[i].sharedMaterials[j] && array[i].sharedMaterials[j].mainTexture && array[i].sharedMaterials[j].mainTexture.name.Equals("TotalRen"))
						{
							// The flag keeps FIX to one call per renderer even when several of its
							// materials show the painted texture.
							if (!flag)
							{
								UVPaint.FIX(array[i]);
								flag = true;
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
			// Same pass as on pause; both callbacks share the one flag.
			if (!FixRenDec.Fixed)
			{
				Renderer[] array = Object.FindObjectsOfType(typeof(Renderer)) as Renderer[];
				for (int i = 0; i < array.Length; i++)
				{
					bool flag = false;
					for (int j = 0; j < array[i].sharedMaterials.Length; j++)
					{
						if (array[i].sharedMaterials[j] && array[i].sharedMaterials[j].mainTexture && array[i].sharedMaterials[j].mainTexture.name.Equals("TotalRen"))
						{
							if (!flag)
							{
								UVPaint.FIX(array[i]);
								flag = true;
							}
						}
					}
				}
				FixRenDec.Fixed = true;
			}
		}
	}
}
