/*
 * Builds meshes for display surfaces: a flat quad in the XZ plane sized by an aspect ratio, and a
 * 2x2 screen at a given Z whose border fades to transparent through vertex alpha. Each call
 * allocates a new Mesh.
 */
using UnityEngine;
/// <summary>
/// 用于提供四边形的数据
/// </summary>
public static partial class PrineVikUtils
{
    /// <summary>
    /// Corners span X ±0.5 and Z ±ratio/2 at Y 0, so ratio 2 gives a quad 1 wide and 2 deep, with
    /// UV (0,0) at the -X,-Z corner.
    /// </summary>
    public static Mesh MakeQuadMesh(float ratio, bool isXFull)
    {
        Mesh mesh = new Mesh();
        mesh.Clear();
        Vector3[] vertices = new Vector3[4];
        if (!isXFull)
        {
            vertices[0] = new Vector3(-0.5f, 0, -ratio * 0.5f);
            vertices[1] = new Vector3(-0.5f, 0, ratio * 0.5f);
            vertices[2] = new Vector3(0.5f, 0, -ratio * 0.5f);
            vertices[3] = new Vector3(0.5f, 0, ratio * 0.5f);
        }
        else
        {
            vertices[0] = new Vector3(-0.5f, 0, -ratio * 0.5f);
            vertices[1] = new Vector3(-0.5f, 0, ratio * 0.5f);
            vertices[2] = new Vector3(0.5f, 0, -ratio * 0.5f);
            vertices[3] = new Vector3(0.5f, 0, ratio * 0.5f);
        }
        Vector2[] uvs = new[]
        {
            new Vector2(0,0),
            new Vector2(0,1),
            new Vector2(1,0),
            new Vector2(1,1),
        };

        int[] triangles = new[]
        {
            0,1,2,
            2,1,3,
        };

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        return mesh;
    }

    /// <summary>
    /// 创建一个平面幕布
    /// </summary>
    /// <param name="aZ"></param>
    /// <returns></returns>
    public static Mesh MakePlaneMesh(float aZ)
    {
        // The opaque inner rectangle is inset 0.2 in X and 0.4 in Y, covering X ±0.8 and Y ±0.6.
        var innerPos = 0.2f;
        var mesh = new Mesh();
        mesh.vertices = new[]{
            new Vector3(-1f, 1f, aZ),
            new Vector3(1f, 1f, aZ),
            new Vector3(1f, -1f, aZ),
            new Vector3(-1f, -1f, aZ),

            new Vector3(-1f+innerPos, 1f- innerPos * 2, aZ),
            new Vector3(1f - innerPos, 1f - innerPos * 2, aZ),
            new Vector3(1f - innerPos, -1f + innerPos * 2, aZ),
            new Vector3(-1f + innerPos, -1f + innerPos * 2, aZ),
        };
        // Outer corners have alpha 0 and inner ones alpha 1, so vertex color fades across the
        // border.
        mesh.colors = new[] { new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f), Color.white, Color.white, Color.white, Color.white };
        // Inner UVs keep the inset proportional: 2 plane units span 1 UV unit, so 0.2 becomes 0.1
        // and 0.4 becomes 0.2.
        mesh.uv = new[] 
        {
            new Vector2(0, 1), 
            new Vector2(1, 1), 
            new Vector2(1, 0), 
            new Vector2(0, 0), 
            new Vector2(innerPos/2.0f,1-innerPos), 
            new Vector2(1-innerPos/2.0f,1-innerPos), 
            new Vector2(1-innerPos/2.0f,innerPos), 
            new Vector2(innerPos/2.0f,innerPos), 
        };
        // Two triangles per border strip, top, right, bottom and left, then two for the inner
        // rectangle.
        mesh.triangles = new[]
        {
            0, 1, 5, 0, 5, 4,
            5, 1, 2, 5, 2, 6,
            6, 2, 7, 7, 2, 3, 
            7, 3, 0, 7, 0, 4,
            4, 5, 6, 4, 6, 7 
        };
        mesh.RecalculateBounds();
        return mesh;
    }
}
