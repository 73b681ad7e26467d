// The pass that PC, PCTwoSides and RestorePC share. TWO_SIDES paints back faces too; RESTORE blends
// in _OrigTex instead of the decal's colour.
#include "UnityCG.cginc"
sampler2D _Dec, _MainTex, _OrigTex, _FalloffTex, _ShadowMapTex;
fixed4 _Color;
float _DeepAngle;
float4x4 unity_Projector, unity_ProjectorClip, _ShadowProjectionMatrix;

struct v2f
{
	float4 pos : SV_POSITION;
	float2 uv : TEXCOORD0;
	float4 dec : TEXCOORD1;
	float4 falloff : TEXCOORD2;
	float4 shadow : TEXCOORD3;
	float facing : TEXCOORD4;
};

v2f vert (appdata_base v)
{
	v2f o;
	// Each vertex stands at its UV coordinate across the frame, so the decal lands in texture space
	// over the quad's copy of the texture.
	o.pos = float4 (v.texcoord.x * 2 - 1, (v.texcoord.y * 2 - 1) * _ProjectionParams.x, 0.5, 1);
	o.uv = v.texcoord.xy;
	o.dec = mul (unity_Projector, v.vertex);
	o.falloff = mul (unity_ProjectorClip, v.vertex);
	o.shadow = mul (_ShadowProjectionMatrix, mul (unity_ObjectToWorld, v.vertex));
	// Row 2 of the shadow matrix points along the spot's view: a surface facing the spot gives a
	// positive value.
	o.facing = -dot (UnityObjectToWorldNormal (v.normal), normalize (_ShadowProjectionMatrix[2].xyz));
	return o;
}

fixed4 frag (v2f i) : SV_Target
{
	fixed4 c = tex2Dproj (_Dec, UNITY_PROJ_COORD (i.dec)) * _Color;
#ifdef RESTORE
	c.rgb = tex2D (_OrigTex, i.uv).rgb;
#endif
	float facing = i.facing;
#ifdef TWO_SIDES
	facing = abs (facing);
#endif
	// The scene's depth seen from the spot: a surface behind it is hidden.
	float depth = SAMPLE_DEPTH_TEXTURE_PROJ (_ShadowMapTex, UNITY_PROJ_COORD (i.shadow));
#if defined (UNITY_REVERSED_Z)
	depth = 1 - depth;
#endif
	float seen = i.shadow.z / i.shadow.w <= depth + 0.005 ? 1 : 0;
	c.a *= tex2Dproj (_FalloffTex, UNITY_PROJ_COORD (i.falloff)).a * seen * saturate (facing / max (_DeepAngle, 0.001));
	return c;
}
