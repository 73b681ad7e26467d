// PC with back faces painted too.
Shader "evteRio/PCTwoSides"
{
	Properties
	{
		_Color ("Color, its alpha the strength", Color) = (1,1,1,1)
		_Dec ("Decal", 2D) = "white" {}
		_MainTex ("Texture under the decal", 2D) = "white" {}
		_DeepAngle ("Deep angle, 0 to 1", Range (0, 1)) = 0.5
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
			#define TWO_SIDES
			#include "DecalPass.cginc"
			ENDCG
		}
	}
}
