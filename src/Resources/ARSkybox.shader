// Environment probe skybox: each direction seen by the AR camera (_WorldToCameraMatrix) shows the
// RGB camera picture (_LightingTex) where it falls.
Shader "Custom/ARSkybox"
{
	Properties
	{
		_LightingTex ("Camera picture", 2D) = "black" {}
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

			sampler2D _LightingTex;

			fixed4 frag(v2f_sky i) : SV_Target
			{
				return fixed4(tex2D(_LightingTex, i.uv).rgb, 1);
			}
			ENDCG
		}
	}
}
