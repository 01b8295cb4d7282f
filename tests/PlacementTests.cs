/*
 * Checks where placement code puts UI and world objects under the simulated host. It covers doober
 * flights toward a receiver, followers that track world or UI targets, transforms and sprites
 * anchored to screen edges, the RectTransform edge and size setters, and the canvas scaler and
 * safe-area adjustments. Each test resets the host and screen first, then advances time with
 * Host.Frame or Host.RunFor. Positions are then read back in screen pixels or canvas-child
 * coordinates. Settings with no public setter are assigned by name through Host.SetField before
 * the component is activated or next updated.
 */
using System.Collections.Generic;
using JalveVio.Core.UI;
using JalveVio.Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlacementTests
{
    /// <summary>
    /// Set by BuildScene and shared by the rest of a test as the parent for UI objects.
    /// </summary>
    Canvas canvas;

    void BuildScene(int width, int height)
    {
        // Host.Reset must come first so that objects and screen settings left by an earlier test
        // do not reach this one.
        Host.Reset();
        Screen.width = width;
        Screen.height = height;
        canvas = SceneBuilder.CreateCanvas();
        canvas.gameObject.SetActive(true);
    }

    static Camera MainCamera()
    {
        GameObject cameraObject = new GameObject("Camera");
        // The tag makes this the camera that Camera.main returns. Placed at z = -10, it keeps
        // objects on the z = 0 plane in front of it.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 0, -10);
        return cameraObject.AddComponent<Camera>();
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        // Comparing the squared distance against 0.0001 accepts vectors that lie within 0.01 units
        // of each other.
        Assert.InRange((expected - actual).sqrMagnitude, 0f, 0.0001f);
    }

    [Fact]
    public void DooberFliesOnABowedPathAndHitsTheReceiver()
    {
        BuildScene(1000, 1000);
        GameObject templates = new GameObject("Templates");
        // Because the templates parent is inactive, the prefab and effect templates stay hidden,
        // and only the spawned copies appear.
        templates.SetActive(false);
        GameObject prefab = SceneBuilder.Create("Doober", templates.transform, new Rect(0, 0, 40, 40), typeof(Image));
        GameObject spawnFX = SceneBuilder.Create("SpawnFX", templates.transform, new Rect(0, 0, 10, 10));
        Transform parent = SceneBuilder.Create("Doobers", canvas.transform).transform;
        DooberHitReceiver receiver = SceneBuilder.Create("Wallet", canvas.transform).AddComponent<DooberHitReceiver>();
        receiver.hitFX = SceneBuilder.Create("HitFX", templates.transform, new Rect(0, 0, 10, 10));
        int hits = 0;
        receiver.OnHit += () => hits++;
        DooberConfig config = new DooberConfig(parent, new Vector2(500, 200), new Vector2(500, 800), prefab) { hitReceiver = receiver, delay = 0.2f, spawnPositionRandom = 10f, spawnFX = spawnFX };

        DooberSpawner.SpawnDoober(config);
        // The doober is child 0; the spawn effect placed after it is child 1, checked below at the
        // start point.
        RectTransform doober = (RectTransform)parent.GetChild(0);
        // At scale zero, the doober has not yet appeared, because the 0.2 s delay has not passed.
        Assert.Equal(Vector3.zero, doober.localScale);
        // A spawn jitter of 10 keeps x within 490 to 510.
        Assert.InRange(doober.GetPosition(CoordinateSystem.ScreenSpacePixels).x, 490f, 510f);
        Near(new Vector2(500, 200), ((RectTransform)parent.GetChild(1)).GetPosition(CoordinateSystem.ScreenSpacePixels));

        Vector2 start = doober.GetPosition(CoordinateSystem.ScreenSpacePixels);
        // After 0.4 s, the 0.2 s delay is over and the doober has grown to full scale.
        Host.RunFor(0.4f);
        Assert.Equal(Vector3.one, doober.localScale);
        // The widest bow off the straight line from the jittered start to the finish.
        float widest = 0;
        for (int frame = 0; frame < 30; frame++)
        {
            Host.Frame();
            Vector2 position = doober.GetPosition(CoordinateSystem.ScreenSpacePixels);
            // The progress value is the fraction of vertical travel done. For example, starting at
            // y 205, a position at y 502.5 gives 297.5 / 595 = 0.5.
            float progress = (position.y - start.y) / (800 - start.y);
            // The straight-line x at that progress is subtracted, so a leftward bow is negative
            // and Min keeps the farthest one. For example, with a start x of 495, the
            // straight-line x at progress 0.5 is 497.5, so a doober at x 417.5 gives -80.
            widest = System.Math.Min(widest, position.x - (start.x + (500 - start.x) * progress));
        }
        // The flight bows 70 to about 100 pixels to the left of the straight path.
        Assert.InRange(widest, -100.5f, -70f);
        // The 30 frames alone do not finish the flight; the next 0.2 s does, and OnHit fires
        // exactly once.
        Assert.Equal(0, hits);
        Host.RunFor(0.2f);
        Assert.Equal(1, hits);
        // A destroyed Unity object compares equal to null, so this shows that the doober was
        // removed on arrival.
        Assert.True(doober == null);
        // Once the doober is gone, index 1 holds the receiver's hit effect, spawned at the finish.
        Near(new Vector2(500, 800), ((RectTransform)parent.GetChild(1)).GetPosition(CoordinateSystem.ScreenSpacePixels));
        Assert.Equal("HitFX(Clone)", parent.GetChild(1).name);
    }

    [Fact]
    public void FollowersTrackTheirTargets()
    {
        BuildScene(1920, 1080);
        Camera camera = MainCamera();
        GameObject target = new GameObject("Target");
        TargetFollow follow = new GameObject("Follower").AddComponent<TargetFollow>();
        follow.transform.position = new Vector3(1, 1, 1);
        follow.target = target;
        follow.trackX = follow.trackY = true;
        follow.useMaxPositionY = true;
        follow.maxPosition = new Vector3(0, 4, 0);
        follow.useMinPositionY = true;
        follow.minPosition = new Vector3(0, 6, 0);
        // The first frame runs with the target at the origin. The assertion below shows that the
        // follower keeps a (1, 1) offset from it on the tracked axes.
        Host.Frame();
        target.transform.position = new Vector3(3, 2, 9);
        Host.Frame();
        // Offset kept on x; y clamped, the max applied last; z untracked.
        Assert.Equal(new Vector3(4, 4, 1), follow.transform.position);
        // With a zero distance and smoothing on, one frame moves x only part of the way from 4
        // toward the target's 3.
        follow.SetDistance(Vector3.zero);
        follow.useMaxPositionY = follow.useMinPositionY = false;
        follow.smooth = true;
        Host.Frame();
        Assert.InRange(follow.transform.position.x, 3.5f, 3.999f);

        UITargetFollow uiFollow = SceneBuilder.Create("Marker", canvas.transform, new Rect(100, 100, 20, 20)).AddComponent<UITargetFollow>();
        uiFollow.renderCamera = camera;
        uiFollow.SetTarget(target.transform);
        uiFollow.trackX = true;
        uiFollow.xOffset = 20;
        target.transform.position = new Vector3(2, 1, 0);
        Host.Frame();
        // The target's world x of 2 maps to pixel 960 + 2 × 108 = 1176, because 1080 pixels span
        // 10 units. Adding xOffset 20 gives 1196, while y stays at 100 since it is not tracked.
        Near(new Vector2(1196, 100), ((RectTransform)uiFollow.transform).GetPosition(CoordinateSystem.ScreenSpacePixels, true));
        // At z = -20 the target lies behind the camera, and the marker keeps its last x.
        target.transform.position = new Vector3(-2, 1, -20);
        Host.Frame();
        Assert.Equal(1196f, uiFollow.transform.position.x, 2);
        // Without a render camera, the marker also keeps its last x, even though the target has
        // moved.
        uiFollow.renderCamera = null;
        target.transform.position = new Vector3(-2, 1, 0);
        Host.Frame();
        Assert.Equal(1196f, uiFollow.transform.position.x, 2);

        RectTransform anchor = (RectTransform)SceneBuilder.Create("Anchor", canvas.transform, new Rect(1160, 640, 200, 100)).transform;
        RectTransformTargetFollow rectFollow = SceneBuilder.Create("Tag", canvas.transform, new Rect(0, 0, 10, 10)).AddComponent<RectTransformTargetFollow>();
        rectFollow.SetTarget(anchor);
        Host.SetField(rectFollow, "trackY", true);
        Host.SetField(rectFollow, "yOffset", 30f);
        Host.Frame();
        // Only y is tracked: it follows the anchor's y of 640 plus the 30 offset, giving 670,
        // while x stays at 0.
        Assert.Equal(new Vector3(0, 670, 0), rectFollow.transform.position);

        // The numbers of PositionRectTransformRelativeToRectTransform's comment.
        RectTransformBoundsFollow boundsFollow = SceneBuilder.Create("Badge", canvas.transform, new Rect(0, 0, 60, 40)).AddComponent<RectTransformBoundsFollow>();
        boundsFollow.target = anchor;
        boundsFollow.targetAnchors = new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Maximum, TransformExtensions.AnchorPosition.Minimum);
        boundsFollow.myAnchors = new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Maximum, TransformExtensions.AnchorPosition.Center);
        boundsFollow.offset = new Vector2(10, 5);
        Host.Frame();
        // In canvas-child coordinates, the anchor's left edge is at 100 and its bottom at 50, so
        // its right edge is at 300.
        Assert.Equal(100f, anchor.GetPosition(CoordinateSystem.AsChildOfCanvas).x, 3);
        // The badge's right edge goes 10 past the anchor's right edge, to 310, which puts the left
        // edge of the 60-wide badge at 250. The centre of the 40-tall badge sits 5 below the
        // anchor's bottom, at 45, which puts its bottom at 25.
        Near(new Vector2(250, 50 - 5 - 20), ((RectTransform)boundsFollow.transform).GetPosition(CoordinateSystem.AsChildOfCanvas));
    }

    [Fact]
    public void ScreenAnchoringPlacesObjectsAtScreenAnchors()
    {
        BuildScene(1000, 1000);
        Camera camera = MainCamera();
        GameObject marker = new GameObject("Marker");
        // The marker stays inactive until its settings are in place, then it is activated.
        marker.SetActive(false);
        ScreenSpaceAnchoredWorldSpaceTransform anchored = marker.AddComponent<ScreenSpaceAnchoredWorldSpaceTransform>();
        Host.SetField(anchored, "anchoredCamera", camera);
        Host.SetField(anchored, "cameraAnchors", new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Minimum, TransformExtensions.AnchorPosition.Maximum));
        Host.SetField(anchored, "offset", new Vector2(10, 20));
        marker.SetActive(true);
        Host.Frame();
        // The asserted values put the 1000-pixel screen at -5 to 5 in world units, which is 100
        // pixels per unit. The offset moves inward from the anchored corner: 10 px right of the
        // left edge gives -4.9, and 20 px below the top gives 4.8.
        Near(new Vector2(-4.9f, 4.8f), marker.transform.position);

        // A safe area 90 per cent of the width insets each side by 50 pixels.
        Screen.safeArea = new Rect(50, 0, 900, 1000);
        Host.SetField(anchored, "useSafeArea", true);
        anchored.SetPosition();
        // The safe area's left edge at 50 px lies at -4.5, and 10 px inward from it gives -4.4.
        Near(new Vector2(-4.4f, 4.8f), marker.transform.position);
        Host.SetField(anchored, "cameraAnchors", new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Maximum, TransformExtensions.AnchorPosition.Center));
        anchored.SetPosition();
        // The right safe edge at 950 px lies at 4.5, and 10 px inward gives 4.4. On the centre
        // anchor, the y offset of 20 px rises to 0.2.
        Near(new Vector2(4.4f, 0.2f), marker.transform.position);

        GameObject spriteObject = new GameObject("Sprite");
        spriteObject.SetActive(false);
        SpriteRenderer sprite = spriteObject.AddComponent<SpriteRenderer>();
        sprite.spriteSize = new Vector2(2, 1);
        ScreenSpaceAnchoredWorldSpaceSprite anchoredSprite = spriteObject.AddComponent<ScreenSpaceAnchoredWorldSpaceSprite>();
        Host.SetField(anchoredSprite, "spriteRenderer", sprite);
        Host.SetField(anchoredSprite, "targetAnchors", new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Minimum, TransformExtensions.AnchorPosition.Minimum));
        Host.SetField(anchoredSprite, "cameraAnchors", new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Minimum, TransformExtensions.AnchorPosition.Minimum));
        spriteObject.SetActive(true);
        Host.Frame();
        // The sprite's bottom-left corner is aligned to the screen's bottom-left corner. No offset
        // is set, so the corner lands at (-5, -5).
        Near(new Vector2(-5, -5), sprite.bounds.min);

        Transform follower = new GameObject("Follower").transform;
        follower.PositionBoundsRelativeToBounds(new Bounds(Vector3.zero, new Vector3(2, 2, 0)), new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Minimum, TransformExtensions.AnchorPosition.Maximum), new Vector2(1, 1), new Bounds(new Vector3(10, 10, 0), new Vector3(4, 4, 0)), new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Maximum, TransformExtensions.AnchorPosition.Minimum));
        // The target's corner at maximum x and minimum y is (12, 8), and that is where the
        // follower's position ends up.
        Near(new Vector2(12, 8), follower.position);
        // Zero-size bounds with centre anchors make the follower's position itself the aligned
        // point, so it sits 3 units right of the sprite.
        follower.PositionBoundsRelativeToTransform(new Bounds(follower.position, Vector3.zero), new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Center, TransformExtensions.AnchorPosition.Center), new Vector2(3, 0), spriteObject.transform);
        Near((Vector2)spriteObject.transform.position + new Vector2(3, 0), follower.position);

        RectTransform panel = (RectTransform)SceneBuilder.Create("Panel", canvas.transform).transform;
        panel.SetRTTop(20);
        panel.SetRTRight(30);
        panel.SetRTBottom(40);
        panel.SetRTLeft(50);
        // A 1000 × 1000 screen inset by 50 left, 30 right, 40 bottom and 20 top leaves 920 × 940
        // at (50, 40). The check compares the string forms so that float noise below the printed
        // precision is ignored.
        Assert.Equal(new Rect(50, 40, 920, 940).ToString(), new Rect(panel.GetPosition(CoordinateSystem.ScreenSpacePixels).x, panel.GetPosition(CoordinateSystem.ScreenSpacePixels).y, panel.rect.width, panel.rect.height).ToString());
        RectTransform badge = (RectTransform)SceneBuilder.Create("Badge", canvas.transform, new Rect(0, 0, 10, 10)).transform;
        badge.SetRTWidth(70);
        badge.SetRTHeight(80);
        Assert.Equal(new Vector2(70, 80), badge.rect.size);
    }

    [Fact]
    public void CanvasAdjustmentsRunAtStartAndSafeAreaIgnoreCoversTheScreen()
    {
        BuildScene(1080, 2340);
        // The portrait screen has a safe area inset 100 pixels at the bottom and 100 at the top
        // (100 + 2140 = 2240 of 2340).
        Screen.safeArea = new Rect(0, 100, 1080, 2140);
        GameObject adjustments = SceneBuilder.Create("Adjustments", canvas.transform, typeof(CanvasScaler));
        // The adjustments object stays inactive while its components are wired, so the manager
        // first runs once they are all set.
        adjustments.SetActive(false);
        CanvasScaler scaler = adjustments.GetComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1080, 1920);
        JalveVioCanvasScaler jalveVioScaler = adjustments.AddComponent<JalveVioCanvasScaler>();
        Host.SetField(jalveVioScaler, "canvasScaler", scaler);
        SafeArea safeArea = SceneBuilder.Create("SafeArea", adjustments.transform, typeof(SafeArea)).GetComponent<SafeArea>();
        GameObject background = SceneBuilder.Create("Background", safeArea.transform);
        // The background is likewise inactive while its SafeAreaIgnore gets its rectTransform.
        background.SetActive(false);
        Host.SetField(background.AddComponent<SafeAreaIgnore>(), "rectTransform", background.transform);
        background.SetActive(true);
        CanvasAdjustmentsLifecycleManager manager = adjustments.AddComponent<CanvasAdjustmentsLifecycleManager>();
        Host.SetField(manager, "canvasScaler", jalveVioScaler);
        Host.SetField(manager, "safeArea", safeArea);
        adjustments.SetActive(true);
        Host.Frame();

        // For this portrait screen against a 1080 × 1920 reference, the scaler matches width.
        Assert.Equal(0f, scaler.matchWidthOrHeight);
        RectTransform safeRect = (RectTransform)safeArea.transform;
        Near(new Vector2(0, 100), safeRect.GetPosition(CoordinateSystem.ScreenSpacePixels));
        Assert.Equal(new Vector2(1080, 2140), safeRect.rect.size);
        RectTransform backgroundRect = (RectTransform)background.transform;
        // Although it is a child of the safe area, the background covers the full screen from the
        // origin.
        Near(Vector2.zero, backgroundRect.GetPosition(CoordinateSystem.ScreenSpacePixels));
        Assert.Equal(new Vector2(1080, 2340), backgroundRect.rect.size);

        // Resolution changes are followed only when asked.
        Screen.width = 2340;
        Screen.height = 1080;
        Host.Frame();
        // The match stays at 0 after the switch to landscape until updateOnAnyResolutionChange is
        // turned on; the next frame then sets it to 1.
        Assert.Equal(0f, scaler.matchWidthOrHeight);
        Host.SetField(jalveVioScaler, "updateOnAnyResolutionChange", true);
        Host.Frame();
        Assert.Equal(1f, scaler.matchWidthOrHeight);
        Host.SetField(jalveVioScaler, "defaultMatchHeight", false);
        // With defaultMatchHeight cleared, a direct UpdateMatch gives 0 on the same landscape
        // screen.
        jalveVioScaler.UpdateMatch();
        Assert.Equal(0f, scaler.matchWidthOrHeight);

        // Hidden and shown again, the background still follows later adjustments.
        background.SetActive(false);
        background.SetActive(true);
        Screen.width = 1000;
        Screen.height = 2000;
        // Adding a second manager applies the adjustments again for the new 1000 × 2000 screen.
        // The re-shown background is resized with them.
        CanvasAdjustmentsLifecycleManager later = adjustments.AddComponent<CanvasAdjustmentsLifecycleManager>();
        Host.SetField(later, "canvasScaler", jalveVioScaler);
        Host.SetField(later, "safeArea", safeArea);
        Host.Frame();
        Assert.Equal(new Vector2(1000, 2000), backgroundRect.rect.size);
    }
}
