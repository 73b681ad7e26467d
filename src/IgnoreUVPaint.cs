/*
 * An empty component with no fields or methods; it does nothing by itself.
 */
using UnityEngine;
namespace evteRio
{
	public class IgnoreUVPaint : MonoBehaviour
	{
	}
}
