/*
 * A component that only stores textures, with no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
namespace evteRio
{
	public class RestoreContainer : MonoBehaviour
	{
		public Texture[] Textures;
		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		public List<Dictionary<string, Texture>> Texture_by_Property = new List<Dictionary<string, Texture>>();
	}
}
