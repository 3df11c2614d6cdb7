// Mobile camera background: as Unlit/YUV420, for projects in linear colour space.
Shader "Unlit/YUV420Linear"
{
	Properties
	{
		Yp ("Y", 2D) = "black" {}
		CbCr ("CbCr", 2D) = "gray" {}
	}
	SubShader
	{
		Tags { "Queue" = "Background" "RenderType" = "Background" }
		ZWrite Off Cull Off
		Pass
		{
			CGPROGRAM
			#pragma vertex vert_img
			#pragma fragment frag
			#include "PrineVik.cginc"

			fixed4 frag(v2f_img i) : SV_Target
			{
				return fixed4(GammaToLinearSpace(PrineVikYUVToRGB(i.uv)), 1);
			}
			ENDCG
		}
	}
}
