// Video on a target: _MainTex fitted to the plane as VideoPlayBase's scale mode says.
// _FillMode 0 fills the plane; 1, 2 and 3 (fit, fit width, fit height) show the video on the
// centred _ScaleX x _ScaleY part of the plane, black around it.
Shader "PrineVik/VideoPlay"
{
	Properties
	{
		_MainTex ("Video", 2D) = "black" {}
		_FillMode ("Fill mode", Int) = 0
		_ScaleX ("Scale X", Float) = 1
		_ScaleY ("Scale Y", Float) = 1
	}
	SubShader
	{
		Tags { "RenderType" = "Opaque" }
		Pass
		{
			CGPROGRAM
			#pragma vertex vert_img
			#pragma fragment frag
			#include "UnityCG.cginc"

			sampler2D _MainTex;
			int _FillMode;
			float _ScaleX;
			float _ScaleY;

			fixed4 frag(v2f_img i) : SV_Target
			{
				float2 uv = _FillMode == 0 ? i.uv : (i.uv - 0.5) / float2(_ScaleX, _ScaleY) + 0.5;
				if (any(uv < 0) || any(uv > 1))
					return fixed4(0, 0, 0, 1);
				return tex2D(_MainTex, uv);
			}
			ENDCG
		}
	}
}
