/*
 * Builds a decorative notice board as child geometry under a sign's GameObject. Without an atlas
 * it uses procedural, colour-tinted meshes; with an atlas texture it cuts board pieces and paper
 * sheets out of that texture using pixel outlines. Each shape helper (Beam, Polygon, Bulb, Tube,
 * CurvedLeaf, AtlasFace) ends in Mesh, which hands every new mesh to OwnedArt.Own and adds one
 * child object per mesh under the board root. CombineDecorations then merges those children into
 * one renderer per material and destroys the originals, skipping TextMeshPro objects. In the atlas
 * path, NativeSpiceHerbs runs after combining, so its copied prefab meshes stay separate. A child
 * named "HH carved board" marks a finished board, and both build paths return early when it
 * already exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace HearthHarvest;

internal static class BoardVisuals
{
    /// <summary>
    /// Entry point for both paths. Every material created here is a clone passed to assets.Own, so
    /// the sign's own materials are never changed.
    /// </summary>
    internal static void Build(GameObject go, Sign sign, OwnedArt assets, ZNetScene scene, Texture2D atlas = null)
    {
        // UnityEngine.Object's bool conversion is false for a null or destroyed texture, so only a
        // live atlas selects the atlas path.
        if (atlas)
        {
            BuildAtlas(go, sign, assets, scene, atlas);
            return;
        }
        // Makes repeated calls on the same sign do nothing once the board root exists.
        if (go.transform.Find("HH carved board")) return;
        var board = new GameObject("HH carved board");
        // SetParent with worldPositionStays false keeps the new root at the sign's local origin,
        // so every coordinate below is in sign-local units.
        board.transform.SetParent(go.transform, false);
        // The searched subtree includes inactive children. The first renderer found supplies the
        // base material when it has one; otherwise a fresh material is made from the named shader,
        // or from Standard as the second choice.
        var meshRoot = go.GetComponentInChildren<MeshRenderer>(true);
        var meshShader = Shader.Find("Custom/StaticRock");
        if (!meshShader) meshShader = Shader.Find("Standard");
        var matte = assets.Own(meshRoot && meshRoot.sharedMaterial
            ? new Material(meshRoot.sharedMaterial) : new Material(meshShader));
        // The wood base gets a white texture and no normal map, so its colour alone sets its look.
        // Every Tint below clones wood and inherits these settings.
        var wood = assets.Own(new Material(matte));
        wood.mainTexture = Texture2D.whiteTexture;
        if (wood.HasProperty("_BumpMap")) wood.SetTexture("_BumpMap", null);
        wood.color = new Color(0.78f, 0.64f, 0.39f);
        wood.SetFloat("_Glossiness", 0.05f);
        var iron = Tint(wood, new Color(.105f, .115f, .12f), assets);
        var sage = Tint(wood, new Color(.16f, .25f, .09f), assets);
        var oldLeaf = Tint(wood, new Color(.34f, .37f, .17f), assets);
        var pale = Tint(wood, new Color(.46f, .32f, .17f), assets);
        var mushroom = Tint(wood, new Color(.35f, .15f, .34f), assets);
        var berry = Tint(wood, new Color(.43f, .065f, .04f), assets);
        var garlic = Tint(wood, new Color(.76f, .68f, .47f), assets);
        // Seven backing planks step 0.057 upward from y −0.202 to 0.140, with x alternating
        // between 0.002 and −0.003. For example, i = 3 gives x −0.003 and y −0.031.
        for (var i = 0; i < 7; i++)
            Beam(board.transform, "backing plank " + i, new Vector3(i % 2 == 0 ? .002f : -.003f, -.202f + i * .057f, .068f), new Vector3(.87f, .055f, .039f), matte, assets);
        Beam(board.transform, "broad carved header", new Vector3(0, .206f, .098f), new Vector3(.97f, .115f, .067f), matte, assets);
        Beam(board.transform, "bottom carved rail", new Vector3(0, -.235f, .096f), new Vector3(.96f, .048f, .063f), matte, assets);
        Beam(board.transform, "left stile", new Vector3(-.447f, -.025f, .085f), new Vector3(.043f, .405f, .05f), matte, assets);
        Beam(board.transform, "right stile", new Vector3(.447f, -.025f, .085f), new Vector3(.043f, .405f, .05f), matte, assets);
        // The four corners come from x ±0.449 crossed with y −0.229 and 0.225. Each rivet sits at
        // z 0.141, just in front of its strap at 0.134.
        foreach (var x in new[] { -.449f, .449f }) foreach (var y in new[] { -.229f, .225f })
        {
            Beam(board.transform, "forged frame strap", new Vector3(x, y, .134f), new Vector3(.029f, .056f, .009f), iron, assets);
            Disk(board.transform, "iron frame rivet", new Vector3(x, y, .141f), .007f, iron, assets);
        }
        // Sheet depths vary slightly (0.106 to 0.114), so overlapping sheets never share one
        // plane.
        Panel(board.transform, "community kitchen", new Vector3(-.251f, -.027f, .109f), new Vector2(.247f, .287f), wood, iron, assets);
        Panel(board.transform, "garden", new Vector3(.014f, .041f, .111f), new Vector2(.234f, .158f), wood, iron, assets);
        Panel(board.transform, "todays meal", new Vector3(.014f, -.137f, .113f), new Vector2(.234f, .134f), wood, iron, assets);
        Panel(board.transform, "needed", new Vector3(.262f, .029f, .111f), new Vector2(.194f, .182f), wood, iron, assets);
        Panel(board.transform, "notes", new Vector3(.262f, -.147f, .114f), new Vector2(.194f, .113f), wood, iron, assets);
        Panel(board.transform, "tucked recipe scrap", new Vector3(-.294f, -.189f, .106f), new Vector2(.13f, .066f), wood, iron, assets);
        // The title is added only when the sign has a text widget, because Label copies that
        // widget's font and material. The sign's own text is switched off and the title is drawn
        // twice: a lighter copy offset slightly in x, y and z from a darker one.
        if (sign.m_textWidget)
        {
            sign.m_textWidget.enabled = false;
            Label(board.transform, "HEARTH & HARVEST", new Vector3(.0006f, .2153f, .132f), new Vector2(.82f, .065f), sign, new Color(.49f, .35f, .20f), assets);
            Label(board.transform, "HEARTH & HARVEST", new Vector3(0f, .216f, .1326f), new Vector2(.82f, .065f), sign, new Color(.085f, .052f, .026f), assets);
        }
        // Both bundles use the same three materials: the first colours most leaves, the second
        // colours stems and every third leaf, and the third colours the twine.
        Herbs(board.transform, new Vector3(-.405f, .128f, .145f), sage, oldLeaf, pale, assets);
        Herbs(board.transform, new Vector3(.411f, .116f, .145f), sage, oldLeaf, pale, assets);
        // The x offset cycles through −0.415, −0.405 and −0.395 via (i % 3 − 1) × 0.010, while y
        // drops 0.011 per blossom, from 0.050 to −0.071.
        for (var i = 0; i < 12; i++)
        {
            var x = -.405f + (i % 3 - 1) * .010f;
            Bulb(board.transform, "hanging purple blossom", new Vector3(x, .050f - i * .011f, .159f), new Vector3(.005f, .007f, .004f), mushroom, assets);
        }
        // The three bulbs alternate x between 0.400 and 0.414 at y 0.018, −0.019 and −0.056. Each
        // neck is centred 0.016 above its bulb.
        for (var i = 0; i < 3; i++)
        {
            var p = new Vector3(.400f + (i % 2) * .014f, .018f - i * .037f, .166f);
            Bulb(board.transform, "ribbed garlic bulb", p, new Vector3(.012f, .014f, .009f), garlic, assets);
            Beam(board.transform, "garlic neck", p + new Vector3(0, .016f, 0), new Vector3(.004f, .017f, .004f), garlic, assets);
        }
        // The nine berries alternate x between 0.424 and 0.433 and descend from y 0.026 to −0.070.
        for (var i = 0; i < 9; i++) Bulb(board.transform, "hanging berry", new Vector3(.424f + (i % 2) * .009f, .026f - i * .012f, .165f), Vector3.one * .0055f, berry, assets);
        // The side loop steps by 2, so it runs only for −1 and 1. That mirrors five grain quads
        // per side, with |x| from 0.032 to 0.108.
        for (var side = -1; side <= 1; side += 2) for (var g = 0; g < 5; g++)
        {
            var x = side * (.032f + g * .019f);
            Polygon(board.transform, "header grain carving", new[] { new Vector3(x, .163f, .133f), new Vector3(x + side * .015f, .170f, .133f), new Vector3(x + side * .023f, .172f, .133f), new Vector3(x + side * .013f, .162f, .133f) }, pale, assets);
        }
        // Unlike the loop above, this one includes side 0, so it places three knots at x −0.05, 0
        // and 0.05. Each six-point outline traces an outer arch peaking at y −0.219 and an inner
        // arch peaking at −0.224.
        for (var side = -1; side <= 1; side++)
        {
            var x = side * .05f;
            Polygon(board.transform, "rail knot upper", new[]
            {
                new Vector3(x - .033f, -.235f, .129f), new Vector3(x, -.219f, .129f), new Vector3(x + .033f, -.235f, .129f),
                new Vector3(x + .026f, -.235f, .129f), new Vector3(x, -.224f, .129f), new Vector3(x - .026f, -.235f, .129f)
            }, pale, assets);
        }
        // Text anchors are placed by atlas pixel coordinates in both paths. They are created
        // before combining, and CombineDecorations leaves them (and the labels) alone because they
        // carry TMP_Text.
        AddTextAnchors(board.transform, sign, assets);
CombineDecorations(board.transform, assets);
    }
    /// <summary>
    /// Maps atlas pixels to board-local space at 1774 pixels per unit, with x mirrored. Pixel (887,
    /// 443.5) maps to (0, 0), and (0, 0) maps to (0.5, 0.25), so a 1774×887 pixel area spans one
    /// unit by half a unit.
    /// </summary>
    static Vector3 AtlasPoint(float px, float py, float z) => new(.5f - px / 1774f, .25f - py / 1774f, z);
    /// <summary>
    /// Unlike Build, this path reads meshRoot.sharedMaterial directly, so the sign must have a
    /// MeshRenderer.
    /// </summary>
    static void BuildAtlas(GameObject go, Sign sign, OwnedArt assets, ZNetScene scene, Texture2D atlas)
    {
        if (go.transform.Find("HH carved board")) return;
        var board = new GameObject("HH carved board");
        board.transform.SetParent(go.transform, false);
        var meshRoot = go.GetComponentInChildren<MeshRenderer>(true);
        var meshMat = assets.Own(new Material(meshRoot.sharedMaterial));
        // A scale of 1 and an offset of 0 let the UVs computed in AtlasFace address atlas pixels
        // directly. The white colour shows the texture unmodulated.
        var full = assets.Own(new Material(meshMat));
        full.mainTexture = atlas;
        full.mainTextureScale = Vector2.one;
        full.mainTextureOffset = Vector2.zero;
        full.color = Color.white;
        if (full.HasProperty("_BumpMap")) full.SetTexture("_BumpMap", null);
        if (full.HasProperty("_Glossiness")) full.SetFloat("_Glossiness", .03f);
        // The 0.72 grey multiplies the atlas to darken the paper sheets. Matte then removes shine
        // and glow.
        var parchment = assets.Own(new Material(full));
        parchment.name = "HH matte parchment";
        parchment.color = new Color(.72f, .72f, .72f, 1f);
        Matte(parchment);
        // The untextured base for every tinted accent in this path. It is a copy of meshMat with a
        // white texture and no normal map.
        var solid = assets.Own(new Material(meshMat));
        solid.mainTexture = Texture2D.whiteTexture;
        if (solid.HasProperty("_BumpMap")) solid.SetTexture("_BumpMap", null);
        var iron = Tint(solid, new Color(.09f, .10f, .105f), assets);
        var nailRope = Tint(solid, new Color(.55f, .40f, .22f), assets);
        var sage = Tint(solid, new Color(.16f, .25f, .09f), assets);
        var oldLeaf = Tint(solid, new Color(.34f, .37f, .17f), assets);
        var pale = Tint(solid, new Color(.46f, .32f, .17f), assets);
        var mushroom = Tint(solid, new Color(.35f, .15f, .34f), assets);
        var berry = Tint(solid, new Color(.43f, .065f, .04f), assets);
        var garlic = Tint(solid, new Color(.76f, .68f, .47f), assets);
        // Eight full-width planks step 0.048 upward from y −0.202 to 0.134.
        for (var i = 0; i < 8; i++)
            Beam(board.transform, "back plank " + i, new Vector3(0, -.202f + i * .048f, .071f), new Vector3(.952f, .047f, .036f), meshMat, assets);
        // These positions are traced through AtlasPoint. Pixel (887, 104) gives (0, ≈0.191); py
        // 846 gives ≈−0.227; px 34 and 1740 give x ≈±0.481 at py 506, y ≈−0.035.
        Beam(board.transform, "deep header rail", AtlasPoint(887, 104, .103f), new Vector3(.998f, .117f, .058f), meshMat, assets);
        Beam(board.transform, "deep lower rail", AtlasPoint(887, 846, .103f), new Vector3(.998f, .045f, .058f), meshMat, assets);
        Beam(board.transform, "left wooden stile", AtlasPoint(34, 506, .093f), new Vector3(.036f, .34f, .05f), meshMat, assets);
        Beam(board.transform, "right wooden stile", AtlasPoint(1740, 506, .093f), new Vector3(.036f, .34f, .05f), meshMat, assets);
        // The frame faces use no curl and no edge material. The paper sheets below pass a small
        // curl and the nailRope material, which adds edge strips around each outline.
        AtlasFace(board.transform, "carved header face", new[] { new Vector2(12, 9), new Vector2(1757, 9), new Vector2(1770, 32), new Vector2(1770, 193), new Vector2(1757, 210), new Vector2(13, 210), new Vector2(3, 192), new Vector2(3, 31) }, .133f, 0, full, null, assets);
        AtlasFace(board.transform, "carved bottom face", new[] { new Vector2(9, 809), new Vector2(1765, 809), new Vector2(1770, 873), new Vector2(1756, 884), new Vector2(12, 884), new Vector2(3, 870) }, .133f, 0, full, null, assets);
        AtlasFace(board.transform, "left stile grain", new[] { new Vector2(5, 210), new Vector2(63, 210), new Vector2(63, 809), new Vector2(5, 809) }, .119f, 0, full, null, assets);
        AtlasFace(board.transform, "right stile grain", new[] { new Vector2(1712, 210), new Vector2(1770, 210), new Vector2(1770, 809), new Vector2(1712, 809) }, .119f, 0, full, null, assets);
        AtlasFace(board.transform, "recipe scrap", new[] { new Vector2(114, 659), new Vector2(171, 650), new Vector2(364, 679), new Vector2(374, 728), new Vector2(378, 783), new Vector2(300, 791), new Vector2(121, 787), new Vector2(111, 746), new Vector2(106, 687) }, .108f, .002f, parchment, nailRope, assets);
        AtlasFace(board.transform, "community kitchen sheet", new[] { new Vector2(180, 229), new Vector2(584, 230), new Vector2(589, 297), new Vector2(581, 317), new Vector2(592, 346), new Vector2(589, 436), new Vector2(584, 500), new Vector2(590, 548), new Vector2(591, 674), new Vector2(553, 680), new Vector2(514, 676), new Vector2(472, 687), new Vector2(225, 680), new Vector2(215, 651), new Vector2(181, 648), new Vector2(165, 552), new Vector2(177, 515), new Vector2(165, 458), new Vector2(164, 355), new Vector2(173, 311), new Vector2(169, 275) }, .118f, .0025f, parchment, nailRope, assets);
        AtlasFace(board.transform, "garden sheet", new[] { new Vector2(683, 239), new Vector2(741, 232), new Vector2(1090, 234), new Vector2(1127, 244), new Vector2(1134, 294), new Vector2(1145, 412), new Vector2(1143, 498), new Vector2(1097, 502), new Vector2(1009, 503), new Vector2(902, 503), new Vector2(833, 499), new Vector2(678, 494), new Vector2(668, 461), new Vector2(670, 349), new Vector2(680, 297) }, .120f, .002f, parchment, nailRope, assets);
        AtlasFace(board.transform, "todays meal sheet", new[] { new Vector2(654, 538), new Vector2(699, 532), new Vector2(817, 531), new Vector2(909, 534), new Vector2(995, 530), new Vector2(1150, 535), new Vector2(1157, 551), new Vector2(1148, 613), new Vector2(1152, 754), new Vector2(1138, 772), new Vector2(1060, 775), new Vector2(986, 775), new Vector2(920, 769), new Vector2(858, 775), new Vector2(647, 774), new Vector2(648, 683), new Vector2(654, 638), new Vector2(650, 577) }, .119f, .0025f, parchment, nailRope, assets);
        AtlasFace(board.transform, "needed sheet", new[] { new Vector2(1236, 233), new Vector2(1597, 233), new Vector2(1603, 310), new Vector2(1606, 405), new Vector2(1602, 459), new Vector2(1610, 502), new Vector2(1539, 509), new Vector2(1447, 512), new Vector2(1337, 509), new Vector2(1230, 502), new Vector2(1222, 457), new Vector2(1228, 397), new Vector2(1224, 309), new Vector2(1225, 257) }, .120f, .002f, parchment, nailRope, assets);
        AtlasFace(board.transform, "notes sheet", new[] { new Vector2(1225, 541), new Vector2(1596, 541), new Vector2(1598, 601), new Vector2(1607, 662), new Vector2(1604, 753), new Vector2(1593, 773), new Vector2(1528, 777), new Vector2(1451, 772), new Vector2(1373, 778), new Vector2(1224, 768), new Vector2(1215, 731), new Vector2(1220, 679), new Vector2(1214, 602) }, .122f, .0025f, parchment, nailRope, assets);
        // These are fourteen nail positions in pixels. The bend direction is 1 for pixels left of
        // centre (x < 887) and for x = 1238, and −1 otherwise. Because AtlasPoint mirrors x, a
        // left-of-centre pixel lands at positive local x.
        foreach (var n in new[] { new Vector2(194, 245), new Vector2(572, 245), new Vector2(573, 665), new Vector2(699, 255), new Vector2(1115, 258), new Vector2(672, 551), new Vector2(1131, 548), new Vector2(1134, 754), new Vector2(1238, 250), new Vector2(1582, 250), new Vector2(1238, 554), new Vector2(1580, 554), new Vector2(1586, 755), new Vector2(129, 677) })
            BentNail(board.transform, AtlasPoint(n.x, n.y, .126f), n.x < 887 || n.x == 1238 ? 1 : -1, iron, assets);
        // No title Label is added in this path; only the text anchors follow.
        if (sign.m_textWidget) sign.m_textWidget.enabled = false;
        AddTextAnchors(board.transform, sign, assets);
        // NativeSpiceHerbs must run after this call so its copies, which share the prefab's mesh
        // and materials, are not merged or destroyed.
        CombineDecorations(board.transform, assets);
        NativeSpiceHerbs(board.transform, scene, assets, iron, pale);
    }
    // Use distinct native pieces and keep their original geometry:
    // no fallback mesh.
    static void NativeSpiceHerbs(Transform parent, ZNetScene scene, OwnedArt owner, Material iron, Material rope)
    {
        // Finds the prefab by name in the ZNetScene.
        var rack = scene.GetPrefab("cauldron_ext1_spice");
        if (!rack) { Debug.LogWarning("HearthHarvest: native spice rack unavailable; board herbs omitted."); return; }
        // Each named part under "Destruction" is optional. A part without a mesh filter, mesh,
        // renderer or material is skipped and the loop continues.
        var names = new[] { "spicerackDestruction.01_Cube.082_Cube.011", "spicerackDestruction.10_Cube.082_Cube.168", "spicerackDestruction.02_Cube.082_Cube.019", "spicerackDestruction.06_Cube.082_Cube.061" };
        for (var i = 0; i < names.Length; i++)
        {
            var source = rack.transform.Find("Destruction/" + names[i]);
            var filter = source ? source.GetComponent<MeshFilter>() : null;
            var sourceRenderer = source ? source.GetComponent<MeshRenderer>() : null;
            if (!filter || !filter.sharedMesh || !sourceRenderer || sourceRenderer.sharedMaterials.Length == 0) continue;
            var b = filter.sharedMesh.bounds;
            // Skips near-flat meshes, which would make the scale division below explode.
            if (b.size.y < .001f || b.size.x < .001f) continue;
            // Index layout: i = 0 is upper right, 1 is lower right, 2 is upper left, 3 is lower
            // left. Side 1 means local x +0.463, and lower means y 0.025 instead of 0.145.
            var lower = i % 2 == 1;
            var side = i < 2 ? 1f : -1f;
            // Fits the mesh to the smaller of two limits: a height of 0.19 (lower) or 0.23
            // (upper), and a width of 0.115. For example, an upper mesh 0.5 tall and 0.2 wide gets
            // min(0.46, 0.575) = 0.46. Depth is then doubled on the next lines.
            var scale = Mathf.Min((lower ? .19f : .23f) / b.size.y, .115f / b.size.x);
            var copy = new GameObject("HH native spice herbs " + i);
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = new Vector3(side * .463f, lower ? .025f : .145f, .165f);
            // The yaw and roll signs follow side, so left and right bundles lean in mirror image.
            copy.transform.localRotation = Quaternion.Euler(0, side * (lower ? -12f : 8f), side * (lower ? -5f : 4f));
            copy.transform.localScale = new Vector3(scale, scale, scale * 2f);

            // Own one small board-space mounting peg.
            var pegCenter = new Vector3(side * .463f, lower ? .025f : .145f, .165f);
            // The peg sits 0.015 farther out than the herb copy and deeper in z, at 0.147.
            Beam(parent, "HH herb mounting peg " + i, new Vector3(side * .478f, pegCenter.y, .147f), new Vector3(.012f, .010f, .054f), iron, owner);
            // The 13 ring points cover 0 to 2π in 12 steps, so the first and last points coincide
            // and the loop closes. The ring is 0.025 wide in x, 0.007 in y and z, and centred
            // 0.012 below the peg centre.
            var wrap = new Vector3[13];
            for (var w = 0; w < wrap.Length; w++)
            {
                var a = w * Mathf.PI * 2f / (wrap.Length - 1f);
                wrap[w] = pegCenter + new Vector3(Mathf.Cos(a) * .025f, -.012f + Mathf.Sin(a) * .007f, Mathf.Sin(a) * .007f);
            }
            Tube(parent, "HH herb binding twine " + i, wrap, .0015f, rope, owner);
            Tube(parent, "HH herb suspension twine " + i, new[] {
                new Vector3(side * .478f, pegCenter.y, .174f), pegCenter + new Vector3(0, -.006f, .007f)
            }, .0015f, rope, owner);
            // The herb object is a child of the scaled copy, so this offset is in the mesh's own
            // units. Subtracting the bounds' centre x and z and top y puts the mesh's top centre
            // at the copy's origin, so it hangs from that point.
            var herb = new GameObject(names[i], typeof(MeshFilter), typeof(MeshRenderer));
            herb.transform.SetParent(copy.transform, false);
            herb.transform.localPosition = -new Vector3(b.center.x, b.max.y, b.center.z);
            // The prefab's mesh and materials are assigned by reference and are not passed to Own.
            herb.GetComponent<MeshFilter>().sharedMesh = filter.sharedMesh;
            var renderer = herb.GetComponent<MeshRenderer>();
            renderer.sharedMaterials = sourceRenderer.sharedMaterials;
            renderer.shadowCastingMode = sourceRenderer.shadowCastingMode;
            renderer.receiveShadows = sourceRenderer.receiveShadows;
        }
    }
    /// <summary>
    /// Builds a two-sided, fan-triangulated face from a pixel outline. raw[0] is the hub, raw[1..n]
    /// is the outline, and raw[n+1..2n+1] duplicates them for the back side, which gets its own
    /// normals.
    /// </summary>
    static void AtlasFace(Transform root, string name, Vector2[] pixels, float z, float curl, Material mat, Material edge, OwnedArt owner)
    {
        int n = pixels.Length;
        var raw = new Vector3[(n + 1) * 2];
        var uv = new Vector2[raw.Length];
        var center = Vector2.zero;
        foreach (var p in pixels) center += p;
        // The hub is the average of the outline points. The fan only covers the shape correctly if
        // every outline point is visible in a straight line from this average.
        center /= n;
        raw[0] = AtlasPoint(center.x, center.y, z);
        // u = px/1774 and v = 1 − py/887, derived from AtlasPoint. For example, the pixel (887,
        // 443.5) gives the UV (0.5, 0.5).
        uv[0] = new Vector2(.5f - raw[0].x, .5f + 2f * raw[0].y);
        for (var i = 0; i < n; i++)
        {
            // Every fourth outline point (i % 4 == 0) is lifted by curl, so the sheet's edge is
            // not perfectly flat.
            raw[i + 1] = AtlasPoint(pixels[i].x, pixels[i].y, z + (i % 4 == 0 ? curl : 0));
            uv[i + 1] = new Vector2(.5f - raw[i + 1].x, .5f + 2f * raw[i + 1].y);
        }
        for (var i = 0; i <= n; i++) { raw[i + n + 1] = raw[i]; uv[i + n + 1] = uv[i]; }
        // Each outline edge adds six indices: one front triangle winding hub → a → b, and one back
        // triangle using the duplicate vertices in reverse order.
        var tri = new int[n * 6];
        for (var i = 0; i < n; i++)
        {
            var a = i + 1; var b = (i + 1) % n + 1; var back = a + n + 1; var back2 = b + n + 1; var t = i * 6;
            tri[t] = 0; tri[t + 1] = a; tri[t + 2] = b; tri[t + 3] = n + 1;
            tri[t + 4] = back2; tri[t + 5] = back;
        }
        Mesh(root, name, raw, uv, tri, mat, owner);
        // When an edge material is given, each outline segment gets a strip 0.0015 deep toward −z,
        // drawn two-sided through Polygon.
        if (edge != null)
            for (var i = 0; i < n; i++)
            {
                var a = raw[i + 1]; var b = raw[(i + 1) % n + 1];
                Polygon(root, name + " paper edge", new[] { a, b, b - new Vector3(0, 0, .0015f), a - new Vector3(0, 0, .0015f) }, edge, owner);
            }
    }
    /// <summary>
    /// Returns an owned clone of source with only its colour changed; source itself is untouched.
    /// </summary>
    static Material Tint(Material source, Color color, OwnedArt assets)
    {
        var m = assets.Own(new Material(source));
        m.color = color;
        return m;
    }
    static void Panel(Transform root, string name, Vector3 center, Vector2 size, Material paper, Material iron, OwnedArt owner)
    {
        // Each page is a separate roughly rectangular sheet with a hand-cut
        // ragged outline, rather than a repeated five-sided shape.
        var points = new Vector3[24];
        // The 24 angles step 15°. Dividing cos and sin by the larger of their absolute values
        // pushes circle points out onto a square of half-size 1, which is then scaled to a
        // rectangle.
        for (var i = 0; i < 24; i++)
        {
            var a = i * Mathf.PI / 12f;
            var c = Mathf.Cos(a);
            var s = Mathf.Sin(a);
            var scale = Mathf.Max(Mathf.Abs(c), Mathf.Abs(s));
            // (i × 7) % 5 falls in the range 0 to 4, so each point is shrunk by 0 to 2.8%. For
            // example, i = 3 gives 21 % 5 = 1 and a factor of 0.993. Points 0, 5, 10, 15 and 20
            // are raised 0.003.
            var wear = 1f - ((i * 7) % 5) * .007f;
            points[i] = center + new Vector3(c / scale * size.x * .5f * wear,
                s / scale * size.y * .5f * wear, i % 5 == 0 ? .003f : 0f);
        }
        Polygon(root, name, points, paper, owner);
        BentNail(root, center + new Vector3(-size.x * .43f, size.y * .44f, .004f), 1, iron, owner);
        BentNail(root, center + new Vector3(size.x * .43f, size.y * .44f, .004f), -1, iron, owner);
        // A third nail is added only for sheets taller than 0.13. Kitchen, garden, today's meal
        // and needed qualify; notes (0.113) and the recipe scrap (0.066) do not.
        if (size.y > .13f) BentNail(root, center + new Vector3(size.x * .43f, -size.y * .43f, .004f), -1, iron, owner);
    }
    // Build berries as original low-poly geometry with compact UVs.
    static void Bulb(Transform root, string name, Vector3 center, Vector3 radius, Material mat, OwnedArt owner)
    {
        // A faceted onion shell with alternating ridges, not a smooth sphere.
        var points = new Vector3[70];
        // Seven rings from the top pole (v = 0) to the bottom pole (v = π), each with ten columns.
        // Odd columns are pulled in to 88%, which forms the ridges.
        var uv = new Vector2[points.Length];
        for (var r = 0; r < 7; r++)
        {
            for (var c = 0; c < 10; c++)
            {
                var v = Mathf.PI * r / 6f; var h = Mathf.PI * 2f * c / 10f;
                var rim = c % 2 == 0 ? 1f : .88f;
                var index = r * 10 + c;
                points[index] = center + new Vector3(Mathf.Sin(v) * Mathf.Cos(h) * radius.x * rim, Mathf.Cos(v) * radius.y,
                    Mathf.Sin(v) * Mathf.Sin(h) * radius.z * rim);
                uv[index] = new Vector2(c / 10f, r / 6f);
            }
        }
        var tri = new System.Collections.Generic.List<int>();
        // Each of the six ring gaps gets ten quads, and (c + 1) % 10 closes each ring. The pole
        // rings hold ten coincident vertices.
        for (var r = 0; r < 6; r++) for (var c = 0; c < 10; c++)
        {
            var a = r * 10 + c; var b = r * 10 + (c + 1) % 10;
            tri.AddRange(new[] { a, b, a + 10, b, b + 10, a + 10 });
        }
        Mesh(root, name, points, uv, tri.ToArray(), mat, owner);
    }
    /// <summary>
    /// The direction argument (±1) sets which way the shank bends: 0.005 sideways at the elbow and
    /// 0.009 at the tip, which sits 0.024 below the entry point.
    /// </summary>
    static void BentNail(Transform root, Vector3 p, int direction, Material iron, OwnedArt owner)
    {
        Beam(root, "iron nail entry", p + new Vector3(0, 0, .002f), new Vector3(.006f, .006f, .007f), iron, owner);
        var elbow = p + new Vector3(direction * .005f, -.009f, .007f);
        var tip = p + new Vector3(direction * .009f, -.024f, .002f);
        // A wrought-iron nail runs through the sheet and is bent back. Draw
        // both sides of that shank so it does not vanish when seen edge-on.
        Polygon(root, "bent iron shank", new[] {
            p + new Vector3(-.003f, .002f, .006f), p + new Vector3(.003f, .002f, .006f), elbow + new Vector3(.003f, 0, 0),
            tip + new Vector3(.002f, 0, 0), tip + new Vector3(-.002f, 0, 0), elbow + new Vector3(-.003f, 0, 0)
        }, iron, owner);
        Beam(root, "flattened forged nail head", p + new Vector3(0, .002f, .007f), new Vector3(.014f, .010f, .004f), iron, owner);
    }
    // Combine the hand-authored board features into one renderer per
    // material. Text objects are skipped.
    static void CombineDecorations(Transform root, OwnedArt owner)
    {
        var groups = new System.Collections.Generic.Dictionary<Material, System.Collections.Generic.List<CombineInstance>>();
        var old = new System.Collections.Generic.List<GameObject>();
        // The search includes inactive children. Pieces are grouped by material object, and since
        // each Tint creates its own material, each distinct tint becomes one batched renderer.
        foreach (var filter in root.GetComponentsInChildren<MeshFilter>(true))
        {
            if (filter.GetComponent<TMP_Text>()) continue;
            var r = filter.GetComponent<MeshRenderer>();
            if (!r || !filter.sharedMesh || !r.sharedMaterial) continue;
            var m = r.sharedMaterial;
            // The matrix root.worldToLocal × child.localToWorld expresses each piece relative to
            // the root. The batched object is placed at the root's origin so the merged pieces
            // stay where they were.
            if (!groups.ContainsKey(m)) groups[m] = new System.Collections.Generic.List<CombineInstance>();
            // Instances authored under the rotated board root are flattened into
            // one mesh, so converting back through the root preserves them too.
            groups[m].Add(new CombineInstance { mesh = filter.sharedMesh, transform = root.worldToLocalMatrix * filter.transform.localToWorldMatrix });
            old.Add(filter.gameObject);
        }
        foreach (var pair in groups)
        {
            var mesh = owner.Own(new Mesh { name = "Batched board decoration" });
            // The second argument merges all instances into one submesh, and the third applies
            // each instance's transform matrix.
            mesh.CombineMeshes(pair.Value.ToArray(), true, true);
            var b = new GameObject("Batched " + pair.Key.name, typeof(MeshFilter), typeof(MeshRenderer));
            b.transform.SetParent(root, false);
            b.GetComponent<MeshFilter>().sharedMesh = mesh;
            b.GetComponent<MeshRenderer>().sharedMaterial = pair.Key;
        }
        // Destroy takes effect at the end of the frame, so SetActive(false) hides the originals
        // immediately. The batched objects are created after the child search, so they are never
        // collected.
        foreach (var item in old) { item.SetActive(false); Object.Destroy(item); }
    }
    static void Label(Transform root, string value, Vector3 p, Vector2 size, Sign sign, Color color, OwnedArt assets)
    {
        // The label is rotated 180° about Y to face the same way as the board's text anchors.
        var go = new GameObject(value, typeof(RectTransform), typeof(TextMeshPro));
        go.transform.SetParent(root, false);
        go.transform.localPosition = p;
        go.transform.localRotation = Quaternion.Euler(0, 180f, 0);
        var text = go.GetComponent<TextMeshPro>();
        text.font = sign.m_textWidget.font;
        // Clone-and-own: the original material stays with the sign.
        var material = assets.Own(new Material(sign.m_textWidget.fontSharedMaterial));
        // The face colour is set to white so text.color alone decides the visible tint.
        if (material.HasProperty("_FaceColor")) material.SetColor("_FaceColor", Color.white);
        text.fontSharedMaterial = material;
        text.text = value;
        text.color = color;
        text.alignment = TextAlignmentOptions.Center;
        // Auto-sizing chooses a font size between 0.1 and 3 that fits the text on one line within
        // size.
        text.enableAutoSizing = true;
        text.fontSizeMin = .1f; text.fontSizeMax = 3f;
        text.rectTransform.sizeDelta = size;
        text.textWrappingMode = TextWrappingModes.NoWrap;
        text.richText = false;
    }
    static void Food(Transform root, ZNetScene scene, string name, Vector3 p, float size)
    {
        // Returns without creating anything if the prefab, its ItemDrop, the shared item data or a
        // first icon is missing.
        var prefab = scene.GetPrefab(name)?.GetComponent<ItemDrop>();
        var icons = prefab?.m_itemData?.m_shared?.m_icons;
        if (icons == null || icons.Length == 0 || !icons[0]) return;
        var go = new GameObject(name + " recipe sketch", typeof(SpriteRenderer));
        go.transform.SetParent(root, false);
        go.transform.localPosition = p;
        var sprite = go.GetComponent<SpriteRenderer>();
        sprite.sprite = icons[0];
        sprite.color = new Color(.78f, .65f, .43f);
        var nativeSize = sprite.sprite.bounds.size;
        // Scales the sprite so its larger side equals size. For example, 1.28-unit bounds with
        // size 0.05 give a scale of about 0.039.
        go.transform.localScale = Vector3.one * (size / Mathf.Max(nativeSize.x, nativeSize.y));
    }
    // Empty text areas placed over each sheet of the board.
    static void AddTextAnchors(Transform root, Sign sign, OwnedArt owner)
    {
        // Each anchor copies the widget's font and material, so without a widget no anchors are
        // made.
        if (!sign.m_textWidget) return;
        FaceAnchor(root, "HH_KitchenText", 380, 445, 360, 380, sign, owner);
        FaceAnchor(root, "HH_GardenText", 905, 368, 400, 208, sign, owner);
        FaceAnchor(root, "HH_StockText", 1418, 382, 325, 240, sign, owner);
        FaceAnchor(root, "HH_MealText", 900, 649, 435, 184, sign, owner);
FaceAnchor(root, "HH_NotesText", 1415, 655, 325, 178, sign, owner);
    }
    static void FaceAnchor(Transform root, string name, float px, float py, float width, float height, Sign sign, OwnedArt owner)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(TextMeshPro));
        go.transform.SetParent(root, false);
        // The pixel centre goes through AtlasPoint. The size divides by 1774, so the kitchen area
        // of 360×380 pixels becomes about 0.203 × 0.214 units.
        go.transform.localPosition = AtlasPoint(px, py, .142f);
        go.transform.localRotation = Quaternion.Euler(0, 180f, 0);
        var text = go.GetComponent<TextMeshPro>();
        text.font = sign.m_textWidget.font;
        var material = owner.Own(new Material(sign.m_textWidget.fontSharedMaterial));
        material.name = "HH charcoal world text";
        // Prefers the mobile distance-field shader, then the desktop one. If neither is found, the
        // copied shader stays and a warning is logged.
        var unlitFace = Shader.Find("TextMeshPro/Mobile/Distance Field");
        if (!unlitFace) unlitFace = Shader.Find("TextMeshPro/Distance Field");
        if (unlitFace) material.shader = unlitFace;
        else Debug.LogWarning("HearthHarvest: unlit TMP shader unavailable; matte native text fallback requires lighting validation.");
        // Depth test LessEqual, so the text is hidden behind nearer geometry.
        foreach (var property in new[] { "_ZTestMode", "unity_GUIZTestMode" })
            if (material.HasProperty(property)) material.SetFloat(property, 4f);
        // Matte zeroes the glow and reflection values, and the keyword loop then turns off glow,
        // bevel, underlay and outline.
        Matte(material);
        foreach (var keyword in new[] { "GLOW_ON", "BEVEL_ON", "UNDERLAY_ON", "OUTLINE_ON" }) material.DisableKeyword(keyword);
        var ink = new Color(.012f, .011f, .010f, 1f);
        if (material.HasProperty("_FaceColor")) material.SetColor("_FaceColor", ink);
        text.fontSharedMaterial = material;
        // A slightly dilated face with soft edges thickens the charcoal strokes.
        if (material.HasProperty("_FaceDilate")) material.SetFloat("_FaceDilate", .045f);
        if (material.HasProperty("_OutlineSoftness")) material.SetFloat("_OutlineSoftness", .025f);
        text.text = "";
        // When the material has _FaceColor, that property carries the ink and the vertex colour
        // stays white. Otherwise the vertex colour carries the ink.
        text.color = material.HasProperty("_FaceColor") ? Color.white : ink;
        text.alignment = TextAlignmentOptions.TopLeft;
        text.enableAutoSizing = true;
        text.fontSizeMin = .20f; text.fontSizeMax = .50f;
        text.rectTransform.sizeDelta = new Vector2(width / 1774f, height / 1774f);
        // Only HH_StockText skips wrapping. Ellipsis truncates any text that still overflows the
        // box.
        text.textWrappingMode = name == "HH_StockText" ? TextWrappingModes.NoWrap : TextWrappingModes.Normal;
        text.overflowMode = TextOverflowModes.Ellipsis;
        text.richText = false;
    }
    static void Matte(Material m)
    {
        // Zero every smoothness, reflection and glow property the shader exposes.
        foreach (var property in new[] { "_Metallic", "_Glossiness", "_Smoothness", "_SpecularPower", "_Reflectivity", "_Bevel", "_GlowPower", "_GlowOuter", "_GlowInner" })
            if (m.HasProperty(property)) m.SetFloat(property, 0f);
        // Colour properties are set to black rather than zero.
        foreach (var property in new[] { "_SpecColor", "_ReflectFaceColor", "_ReflectOutlineColor", "_EmissionColor", "_GlowColor" })
            if (m.HasProperty(property)) m.SetColor(property, Color.black);
        // Turning off the keyword is what stops Standard-style shaders from applying emission at
        // all.
        m.DisableKeyword("_EMISSION");
    }
    /// <summary>
    /// Gives a point along a stem for t, where 0 to 1 covers the stem and larger t extends it. For
    /// stem 0 at t = 1, the angle is 0.31 and the point is origin + (≈0.0267, −0.141, ≈0.0154). The
    /// drop length grows 0.009 with each step of stem % 4.
    /// </summary>
    static Vector3 HerbPoint(Vector3 origin, int stem, float t)
    {
        var angle = stem * 2.399963f + .31f; // golden-angle sheaf separation
        return origin + new Vector3(Mathf.Cos(angle) * (.003f + .025f * t * t),
            -.008f - (.133f + .009f * (stem % 4)) * t,
            Mathf.Sin(angle) * .011f * t + .012f * t * t);
    }
    static void Herbs(Transform root, Vector3 origin, Material leaf, Material pale, Material tie, OwnedArt owner)
    {
        // Seven stems, each sampled at nine points (t = p/8) into a tube. Each stem gets five
        // leaves starting at t = 0.25 + 0.14i + 0.018 × (stem % 3), so the last leaf is at most t
        // = 0.846.
        for (var stem = 0; stem < 7; stem++)
        {
            var points = new Vector3[9];
            for (var p = 0; p < points.Length; p++) points[p] = HerbPoint(origin, stem, p / 8f);
            Tube(root, "curved hanging herb stem", points, .0009f, pale, owner);
            for (var i = 0; i < 5; i++)
            {
                var t = .25f + i * .14f + .018f * (stem % 3);
                var start = HerbPoint(origin, stem, t);
                var side = stem * 2.399963f + i * 1.7f;
                var direction = new Vector3(Mathf.Cos(side) * .65f, -.75f, Mathf.Sin(side) * .48f).normalized;
                // Leaves 0 and 3 use the second material (the stem colour); the rest use the
                // first.
                CurvedLeaf(root, start, direction, .023f + .005f * ((stem + i) % 3), .0055f + .001f * (i % 2), i % 3 == 0 ? pale : leaf, owner);
            }
        }
        var bundle = new Vector3[37]; // goes around the thick lower stem bundle
        for (var i = 0; i < bundle.Length; i++)
        {
            // 37 points at π/6 steps make 36 steps, or exactly three turns. The binding descends
            // 0.00028 per point, about 0.010 in total.
            var a = i * Mathf.PI / 6f;
            bundle[i] = origin + new Vector3(Mathf.Cos(a) * .009f, -.013f - i * .00028f, Mathf.Sin(a) * .009f + .004f);
        }
        Tube(root, "wound herb binding", bundle, .0014f, tie, owner);
        Tube(root, "loose twine end", new[] { origin + new Vector3(.007f, -.020f, .012f), origin + new Vector3(.014f, -.030f, .016f), origin + new Vector3(.013f, -.042f, .013f) }, .001f, tie, owner);
    }
    static void CurvedLeaf(Transform root, Vector3 start, Vector3 direction, float length, float width, Material mat, OwnedArt owner)
    {
        // Builds a frame around direction: across is perpendicular to it and to forward, with
        // right as a fallback when direction is nearly parallel to forward. lift completes the
        // frame.
        var across = Vector3.Cross(direction, Vector3.forward).normalized;
        if (across.sqrMagnitude < .1f) across = Vector3.right;
        var lift = Vector3.Cross(across, direction).normalized;
        // A two-sided triangle-section leaf with an actual downward curl.
        var v = new Vector3[15]; var uv = new Vector2[15];
        // Each of the five rows holds a left edge, a raised midrib and a right edge. The width
        // follows sin(πt), which is zero at the base and tip, so both ends pinch. The droop grows
        // 0.008t².
        for (var row = 0; row < 5; row++)
        {
            var t = row / 4f;
            var p = start + direction * (length * t) + Vector3.down * (.008f * t * t) + lift * (.003f * Mathf.Sin(t * Mathf.PI));
            var w = width * Mathf.Sin(Mathf.PI * t);
            v[row * 3] = p - across * w; v[row * 3 + 1] = p + lift * (.0018f * Mathf.Sin(Mathf.PI * t)); v[row * 3 + 2] = p + across * w;
            for (var c = 0; c < 3; c++) uv[row * 3 + c] = new Vector2(c * .5f, t);
        }
        var tri = new System.Collections.Generic.List<int>();
        for (var row = 0; row < 4; row++) for (var c = 0; c < 2; c++)
        {
            var a = row * 3 + c; var b = a + 1; var d = a + 3; var e = d + 1;
            tri.AddRange(new[] { a, d, b, b, d, e });
        }
        // The 15 vertices are copied into a second set, and each front triangle is repeated on it
        // with reversed winding. The back side then gets its own normals, giving 16 triangles per
        // side.
        var expanded = new Vector3[30]; var expandedUv = new Vector2[30];
        System.Array.Copy(v, expanded, 15); System.Array.Copy(v, 0, expanded, 15, 15);
        System.Array.Copy(uv, expandedUv, 15); System.Array.Copy(uv, 0, expandedUv, 15, 15);
        var count = tri.Count;
        for (var i = 0; i < count; i += 3) tri.AddRange(new[] { tri[i] + 15, tri[i + 2] + 15, tri[i + 1] + 15 });
        Mesh(root, "curved folded sage leaf", expanded, expandedUv, tri.ToArray(), mat, owner);
    }
    static void Tube(Transform root, string name, Vector3[] path, float radius, Material mat, OwnedArt owner)
    {
        var v = new Vector3[path.Length * 5]; var uv = new Vector2[v.Length];
        for (var i = 0; i < path.Length; i++)
        {
            // Direction uses the neighbouring points, so the first and last points use a one-sided
            // difference. The ring frame falls back to right when the path runs along forward.
            var d = (path[Mathf.Min(i + 1, path.Length - 1)] - path[Mathf.Max(0, i - 1)]).normalized;
            var x = Vector3.Cross(d, Vector3.forward).normalized;
            if (x.sqrMagnitude < .1f) x = Vector3.right;
            var y = Vector3.Cross(d, x);
            for (var j = 0; j < 5; j++)
            {
                var a = Mathf.PI * 2f * j / 5f;
                v[i * 5 + j] = path[i] + radius * (x * Mathf.Cos(a) + y * Mathf.Sin(a));
                uv[i * 5 + j] = new Vector2(j / 5f, i / (float)path.Length);
            }
        }
        var tr = new System.Collections.Generic.List<int>();
        // Pentagonal rings are joined only between consecutive points, so the tube has open ends,
        // and a single-point path yields no triangles.
        for (var i = 0; i < path.Length - 1; i++) for (var j = 0; j < 5; j++)
        {
            var a = i * 5 + j; var b = i * 5 + (j + 1) % 5;
            tr.AddRange(new[] { a, b, a + 5, b, b + 5, a + 5 });
        }
        Mesh(root, name, v, uv, tr.ToArray(), mat, owner);
    }
    static void BerrySpray(Transform root, Vector3 origin, Material berry, Material stem, OwnedArt owner)
    {
        // The cluster hangs 0.075 below origin, and the main stem runs through one midpoint to
        // reach it.
        var cluster = origin + new Vector3(-.006f, -.075f, .012f);
        Tube(root, "berry bunch main stem", new[] { origin, origin + new Vector3(.002f, -.040f, .008f), cluster }, .001f, stem, owner);
        for (var j = 0; j < 11; j++)
        {
            // The radius cycles through 0.006, 0.009 and 0.012. Integer division j/3 groups
            // berries in threes, each group 0.009 lower: berries 0–2 at −0.005, 3–5 at −0.014, and
            // so on.
            var a = j * 2.39996f; // offset spaced grapes, no mechanical lattice
            var r = .006f + .003f * (j % 3);
            var p = cluster + new Vector3(Mathf.Cos(a) * r, -.005f - (j / 3) * .009f, Mathf.Sin(a) * r);
            Tube(root, "berry stalk", new[] { cluster, Vector3.Lerp(cluster, p, .55f) + Vector3.forward * .002f, p }, .0005f, stem, owner);
            Bulb(root, "clustered red berry", p, Vector3.one * (.0034f + .0004f * (j % 3)), berry, owner);
        }
    }
    static void PurpleSprays(Transform root, Vector3 origin, Material bloom, Material stem, OwnedArt owner)
    {
        for (var s = 0; s < 4; s++)
        {
            // Each stalk spans HerbPoint t = 0.62 to 1.17, running past the end of the matching
            // herb stem.
            var p0 = HerbPoint(origin, s, .62f); var p1 = HerbPoint(origin, s, 1.17f);
            Tube(root, "drooping flower stalk", new[] { p0, Vector3.Lerp(p0, p1, .5f) + new Vector3(.002f, 0, .006f), p1 }, .0008f, stem, owner);
            for (var f = 0; f < 6; f++)
            {
                var t = .10f + f * .15f;
                var p = Vector3.Lerp(p0, p1, t);
                // Flowers sit at t = 0.10 to 0.85 along the stalk. The orbit radius scales by 1 −
                // 0.45t and the flower size by 1 − 0.3t, so lower flowers are smaller and closer
                // to the stalk.
                var a = s * 1.7f + f * 2.4f; var r = .004f * (1f - t * .45f);
                p += new Vector3(Mathf.Cos(a) * r, 0, Mathf.Sin(a) * r);
                Bulb(root, "small purple bell flower", p, new Vector3(.0026f, .0035f, .0023f) * (1f - t * .3f), bloom, owner);
            }
        }
    }
    static void Paper(Transform root, string name, Vector3 p, float tilt, Material mat, OwnedArt owner)
    {
        // A floated torn sheet, not a flat plane: uneven silhouette and
        // subtle Z layers imply edges lifting from the background.
        var points = new[] { new Vector3(-.16f, -.167f), new Vector3(.152f, -.159f), new Vector3(.166f, -.145f), new Vector3(.158f, .159f), new Vector3(.148f, .168f), new Vector3(-.153f, .162f), new Vector3(-.167f, .15f), new Vector3(-.159f, -.12f) };
        for (var i = 0; i < points.Length; i++)
        {
            var q = points[i];
            // (x − y·tilt, y + x·tilt) approximates a rotation by tilt radians when tilt is small.
            // The z offset cycles through 0, 0.001 and 0.002.
            points[i] = p + new Vector3(q.x - q.y * tilt, q.y + q.x * tilt, (i % 3) * .001f);
        }
        Polygon(root, name, points, mat, owner);
    }
    static void Disk(Transform root, string name, Vector3 p, float radius, Material mat, OwnedArt owner)
    {
        var points = new Vector3[12];
        // A twelve-sided outline at 30° steps, flat at p.z and filled through Polygon.
        for (var i = 0; i < 12; i++) { var a = i * Mathf.PI / 6f; points[i] = p + new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0); }
        Polygon(root, name, points, mat, owner);
    }
    static void Polygon(Transform root, string name, Vector3[] points, Material mat, OwnedArt owner)
    {
        // Vertices are duplicated so the back face gets its own normals. The UV is the local xy
        // doubled.
        var n = points.Length; var v = new Vector3[n * 2]; var uv = new Vector2[v.Length];
        for (var i = 0; i < n; i++) { v[i] = v[i + n] = points[i]; uv[i] = uv[i + n] = new Vector2(points[i].x * 2, points[i].y * 2); }
        var tri = new int[(n - 2) * 6];
        // Fans from points[0], giving n − 2 front and n − 2 reversed back triangles. The outline
        // must be visible from its first point for the fan to fill it without overlap.
        for (var i = 0; i < n - 2; i++)
        {
            var t = i * 6; tri[t] = 0; tri[t + 1] = i + 1; tri[t + 2] = i + 2;
            tri[t + 3] = n; tri[t + 4] = n + i + 2; tri[t + 5] = n + i + 1;
        }
        Mesh(root, name, v, uv, tri, mat, owner);
    }
    static void Beam(Transform root, string name, Vector3 p, Vector3 s, Material mat, OwnedArt owner)
    {
        var hx = s.x / 2f; var hy = s.y / 2f; var hz = s.z / 2f;
        // Octagonal profile with chamfered corners, not a plain box.
        var c = Mathf.Min(hx, hy) * .22f;
        var front = new[] { new Vector2(-hx + c, -hy), new Vector2(hx - c, -hy), new Vector2(hx, -hy + c), new Vector2(hx, hy - c), new Vector2(hx - c, hy), new Vector2(-hx + c, hy), new Vector2(-hx, hy - c), new Vector2(-hx, -hy + c) };
        var v = new Vector3[16]; var uv = new Vector2[16];
        for (var i = 0; i < 16; i++)
        {
            // Indices 0–7 form the ring at −hz and 8–15 the ring at +hz. Each UV is the octagon
            // point times 3 on both rings, so the side faces stretch one UV row along depth.
            v[i] = p + new Vector3(front[i % 8].x, front[i % 8].y, i < 8 ? -hz : hz);
            uv[i] = new Vector2(front[i % 8].x * 3f, front[i % 8].y * 3f);
        }
        var tr = new System.Collections.Generic.List<int>();
        // Eight side quads join the two rings. The loop after it fans six triangles over each
        // octagonal cap from vertices 0 and 8.
        for (var i = 0; i < 8; i++)
        {
            var a = i; var b = (i + 1) % 8;
            tr.AddRange(new[] { a, b, a + 8, b, b + 8, a + 8 });
        }
        for (var i = 1; i < 7; i++)
            tr.AddRange(new[] { 0, i + 1, i, 8, 8 + i, 9 + i });
        Mesh(root, name, v, uv, tr.ToArray(), mat, owner);
    }
    static void Mesh(Transform root, string name, Vector3[] v, Vector2[] uv, int[] tri, Material mat, OwnedArt owner)
    {
        var mesh = owner.Own(new Mesh { name = name });
        // Vertices must be assigned before triangles, because Unity rejects indices beyond the
        // current vertex count. RecalculateNormals averages over shared vertices, which is why the
        // two-sided shapes duplicate theirs.
        mesh.vertices = v; mesh.uv = uv; mesh.triangles = tri; mesh.RecalculateNormals(); mesh.RecalculateBounds();
        // One new child per call, kept at the root's local origin, so the vertex positions are
        // already in root space.
        var go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
        go.transform.SetParent(root, false);
        go.GetComponent<MeshFilter>().sharedMesh = mesh;
        go.GetComponent<MeshRenderer>().sharedMaterial = mat;
    }
}
