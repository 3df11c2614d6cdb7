// Environment probe skybox: each direction seen by the AR camera (_WorldToCameraMatrix) shows the
// Y and CbCr camera picture where it falls.
Shader "Custom/ARSkyboxYUV"
{
	Properties
	{
		Yp ("Y", 2D) = "black" {}
		CbCr ("CbCr", 2D) = "gray" {}
	}
	SubShader
	{
		Tags { "Queue" = "Background" "RenderType" = "Background" "PreviewType" = "Skybox" }
		ZWrite Off Cull Off
		Pass
		{
			CGPROGRAM
			#pragma vertex vert_sky
			#pragma fragment frag
			#include "PrineVik.cginc"

			fixed4 frag(v2f_sky i) : SV_Target
			{
				return fixed4(PrineVikYUVToRGB(i.uv), 1);
			}
			ENDCG
		}
	}
}
