// Shared by the SDK's shaders.
#ifndef PRINEVIK_INCLUDED
#define PRINEVIK_INCLUDED

#include "UnityCG.cginc"

// Mobile camera pictures come as a Y plane and a half-size CbCr plane (BT.601, full range).
sampler2D Yp;
sampler2D CbCr;

float3 PrineVikYUVToRGB(float2 uv)
{
	float y = tex2D(Yp, uv).r;
	float2 cbcr = tex2D(CbCr, uv).rg - 0.5;
	return float3(y + 1.402 * cbcr.y, y - 0.344136 * cbcr.x - 0.714136 * cbcr.y, y + 1.772 * cbcr.x);
}

// Environment skybox: each direction, turned into the AR camera's view, lands on the camera picture.
float4x4 _WorldToCameraMatrix;

struct v2f_sky
{
	float4 pos : SV_POSITION;
	float2 uv : TEXCOORD0;
};

v2f_sky vert_sky(appdata_base v)
{
	v2f_sky o;
	o.pos = UnityObjectToClipPos(v.vertex);
	float3 dir = mul((float3x3)_WorldToCameraMatrix, v.vertex.xyz);
	o.uv = dir.xy / max(abs(dir.z), 1e-4) * 0.5 + 0.5;
	return o;
}

#endif
