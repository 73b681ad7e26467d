// The other slots' shader during a render: it draws nothing and ignores projectors, so that one
// render paints one slot.
Shader "evteRio/Ign"
{
	SubShader
	{
		Tags { "IgnoreProjector" = "True" }
		Pass { ColorMask 0 ZWrite Off }
	}
}
