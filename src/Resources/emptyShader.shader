// The painted slot's shader during a render: it draws nothing itself, so only the projector's pass
// reaches the frame.
Shader "evteRio/emptyShader"
{
	SubShader
	{
		Pass { ColorMask 0 ZWrite Off }
	}
}
