// As PC, but what it blends in is _OrigTex, the stored original, shaped by _Dec's alpha.
Shader "evteRio/RestorePC"
{
	Properties
	{
		_Color ("Color, its alpha the strength", Color) = (1,1,1,1)
		_Dec ("Decal", 2D) = "white" {}
		_MainTex ("Texture under the decal", 2D) = "white" {}
		_DeepAngle ("Deep angle, 0 to 1", Range (0, 1)) = 0.5
		_OrigTex ("Stored original", 2D) = "white" {}
	}
	SubShader
	{
		Tags { "Queue" = "Transparent" }
		Pass
		{
			ZWrite Off ZTest Always Cull Off
			Blend SrcAlpha OneMinusSrcAlpha
			CGPROGRAM
			#pragma vertex vert
			#pragma fragment frag
			#define RESTORE
			#include "DecalPass.cginc"
			ENDCG
		}
	}
}
