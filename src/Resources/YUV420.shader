// Mobile camera background: the Y and CbCr textures of the engine's picture, as RGB.
Shader "Unlit/YUV420"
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
				return fixed4(PrineVikYUVToRGB(i.uv), 1);
			}
			ENDCG
		}
	}
}
