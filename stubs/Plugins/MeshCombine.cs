// Small real replacement for the mesh and texture combine utilities used by OptimizedCombineChildren
// (MeshCombineUtility, TextureCombineUtility, TextureAtlasInfo). MeshCombineUtility.Combine
// concatenates the instances' vertices, normals, uv, uv2 and colors with each instance's
// matrix applied, and the triangles of each instance's sub-mesh, starting a new mesh before one would
// pass 65000 vertices. TextureCombineUtility.combine packs the materials' textures (main texture and
// the other listed properties) into atlases on a copy of the first material and reports where each
// material's textures sit (UV rectangles).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MeshCombineUtility
{
    public const int MaxVertices = 65000;

    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh[] Combine(MeshInstance[] combines)
    {
        var meshes = new List<Mesh>();
        var chunk = new List<MeshInstance>();
        int count = 0;
        foreach (var c in combines)
        {
            if (c.mesh == null) continue;
            int n = c.mesh.vertices.Length;
            if (chunk.Count > 0 && count + n > MaxVertices) { meshes.Add(Build(chunk)); chunk.Clear(); count = 0; }
            chunk.Add(c);
            count += n;
        }
        if (chunk.Count > 0) meshes.Add(Build(chunk));
        return meshes.ToArray();
    }

    static bool Has(Array a, int n) { return a != null && n > 0 && a.Length == n; }

    static Mesh Build(List<MeshInstance> chunk)
    {
        bool normals = false, uv = false, uv2 = false, colors = false;
        foreach (var c in chunk)
        {
            int n = c.mesh.vertices.Length;
            normals |= Has(c.mesh.normals, n);
            uv |= Has(c.mesh.uv, n); uv2 |= Has(c.mesh.uv2, n); colors |= Has(c.mesh.colors, n);
        }
        var v = new List<Vector3>(); var nr = new List<Vector3>();
        var u1 = new List<Vector2>(); var u2 = new List<Vector2>(); var col = new List<Color>(); var tris = new List<int>();
        foreach (var c in chunk)
        {
            Mesh m = c.mesh;
            int n = m.vertices.Length, offset = v.Count;
            Matrix4x4 t = c.transform, inv = t.inverse;
            for (int i = 0; i < n; i++)
            {
                v.Add(t.MultiplyPoint(m.vertices[i]));
                if (normals) nr.Add(Has(m.normals, n) ? NormalTo(inv, m.normals[i]) : Vector3.zero);
                if (uv) u1.Add(Has(m.uv, n) ? m.uv[i] : Vector2.zero);
                if (uv2) u2.Add(Has(m.uv2, n) ? m.uv2[i] : Vector2.zero);
                if (colors) col.Add(Has(m.colors, n) ? m.colors[i] : Color.white);
            }
            foreach (int i in m.GetTriangles(Math.Max(0, Math.Min(c.subMeshIndex, m.subMeshCount - 1)))) tris.Add(i + offset);
        }
        var mesh = new Mesh();
        mesh.name = "Combined Mesh";
        mesh.vertices = v.ToArray();
        if (normals) mesh.normals = nr.ToArray();
        if (uv) mesh.uv = u1.ToArray();
        if (uv2) mesh.uv2 = u2.ToArray();
        if (colors) mesh.colors = col.ToArray();
        mesh.triangles = tris.ToArray();
        return mesh;
    }

    /// <summary>A normal through the inverse transpose of the matrix (right under non-uniform scale).</summary>
    static Vector3 NormalTo(Matrix4x4 inv, Vector3 n)
    {
        return new Vector3(inv.m00 * n.x + inv.m10 * n.y + inv.m20 * n.z,
                           inv.m01 * n.x + inv.m11 * n.y + inv.m21 * n.z,
                           inv.m02 * n.x + inv.m12 * n.y + inv.m22 * n.z).normalized;
    }
}

[Serializable]
public class ShaderProperties
{
    public bool markAsNormal;
    public string propertyName;
    public ShaderProperties() { }
    public ShaderProperties(bool markAsNormal, string propertyName) { this.markAsNormal = markAsNormal; this.propertyName = propertyName; }
}

/// <summary>How atlases are made: the texture properties to pack (the first is the main texture),
/// their filter and wrap modes, the padding between textures and the largest atlas side.</summary>
[Serializable]
public class TextureAtlasInfo
{
    public FilterMode filterMode = FilterMode.Trilinear;
    public TextureWrapMode wrapMode = TextureWrapMode.Clamp;
    public int padding = 0;
    public int maxAtlasSize = 2048;
    public ShaderProperties[] shaderPropertiesToLookFor =
    {
        new ShaderProperties(false, "_MainTex"),
        new ShaderProperties(true, "_BumpMap"),
    };
}

public static class TextureCombineUtility
{
    /// <summary>Where one material's textures sit in the atlas: textures[0] is its main texture.</summary>
    public class TexturePosition
    {
        public Texture2D[] textures;
        public Rect position;
    }

    /// <summary>The atlas material; positions is null (and so is the material) when a material has
    /// no main texture, since nothing can be atlased. One material is returned as it is.</summary>
    public static Material combine(Material[] combines, out TexturePosition[] texturePositions, TextureAtlasInfo atlasInfo)
    {
        texturePositions = null;
        if (combines == null || combines.Length == 0) return null;
        if (atlasInfo == null) atlasInfo = new TextureAtlasInfo();
        var props = new List<ShaderProperties> { new ShaderProperties(false, "_MainTex") };
        if (atlasInfo.shaderPropertiesToLookFor != null)
            foreach (var p in atlasInfo.shaderPropertiesToLookFor)
                if (p != null && !string.IsNullOrEmpty(p.propertyName) && !props.Exists(q => q.propertyName == p.propertyName)) props.Add(p);

        var textures = new Texture2D[combines.Length][];
        for (int i = 0; i < combines.Length; i++)
        {
            textures[i] = new Texture2D[props.Count];
            for (int p = 0; p < props.Count; p++) textures[i][p] = combines[i] == null ? null : combines[i].GetTexture(props[p].propertyName) as Texture2D;
            if (textures[i][0] == null) return null;
        }

        var positions = new TexturePosition[combines.Length];
        if (combines.Length == 1)
        {
            positions[0] = new TexturePosition { textures = textures[0], position = new Rect(0f, 0f, 1f, 1f) };
            texturePositions = positions;
            return combines[0];
        }

        var material = new Material(combines[0]);
        material.name = "Atlas " + combines[0].name;
        Rect[] rects = null;
        for (int p = 0; p < props.Count; p++)
        {
            bool any = false;
            var layer = new Texture2D[combines.Length];
            for (int i = 0; i < combines.Length; i++)
            {
                Texture2D main = textures[i][0], t = textures[i][p];
                any |= t != null;
                // Every layer is laid out like the main textures, so one rectangle serves them all.
                layer[i] = Fit(t, main.width, main.height, props[p].markAsNormal ? new Color(0.5f, 0.5f, 1f, 1f) : Color.white);
            }
            if (!any) continue;
            var atlas = new Texture2D(1, 1);
            atlas.name = "Atlas " + props[p].propertyName;
            Rect[] r = atlas.PackTextures(layer, atlasInfo.padding, atlasInfo.maxAtlasSize);
            atlas.filterMode = atlasInfo.filterMode;
            atlas.wrapMode = atlasInfo.wrapMode;
            atlas.Apply();
            if (p == 0) rects = r;
            material.SetTexture(props[p].propertyName, atlas);
            material.SetTextureOffset(props[p].propertyName, Vector2.zero);
            material.SetTextureScale(props[p].propertyName, Vector2.one);
        }
        for (int i = 0; i < combines.Length; i++) positions[i] = new TexturePosition { textures = textures[i], position = rects[i] };
        texturePositions = positions;
        return material;
    }

    /// <summary>The texture at w x h (nearest pixel), or a plain one of that size when it is missing.</summary>
    static Texture2D Fit(Texture2D t, int w, int h, Color fill)
    {
        if (t != null && t.width == w && t.height == h) return t;
        var r = new Texture2D(w, h);
        var px = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                px[y * w + x] = t == null ? fill : t.GetPixel(x * t.width / w, y * t.height / h);
        r.SetPixels(px);
        r.Apply();
        return r;
    }
}
