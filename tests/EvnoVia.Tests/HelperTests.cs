/*
 * Checks the shared utility code on small hand-built objects: object paths and canvas coordinate
 * conversion, texture resizing with three filters, the turn direction between two vectors, and AES
 * string round trips. It also covers finding delegate handlers whose Unity targets were destroyed,
 * the condition assertion helper, the snapping scroll view and the VFX factory. Frames advance
 * through EngineHost directly rather than through HudTests.Pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Xunit;
using Assert = Xunit.Assert;
using static EvnoVia.AlgebraUtils.rot_dir_type;
using static EvnoVia.GenericUtils.image_filter_type;

namespace EvnoVia.Tests
{
    public class HelperTests : GameTest
    {
        [Fact]
        public void GenericUtilsPathsCanvasPositionsAndResize()
        {
            var camera = Scenes.Root<Camera>("Main Camera");
            // The tag makes this Camera.main, which the world-to-canvas conversion below relies
            // on.
            camera.tag = "MainCamera";
            var button = Scenes.Ui<RectTransform>(Scenes.Ui<RectTransform>(camera, "Panel"), "Button");
            Scenes.Activate();
            // The path lists names from the root down, with a dot before each name.
            Assert.Equal(".Main Camera.Panel.Button", GenericUtils.GetGameObjectPath(button.gameObject));

            var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
            canvas.sizeDelta = new Vector2(800, 600);
            Assert.Equal(new Vector2(200, -150), GenericUtils.ScreenToCanvasPosition(new Vector3(810, 480), canvas));
            // A point straight ahead of the camera, ten units out, maps to the canvas centre,
            // zero.
            Assert.Equal(Vector2.zero, GenericUtils.WorldToCanvasPosition(new Vector3(0, 0, 10), canvas));
            var world = new Vector3(1, 1, 10);
            var onCanvas = GenericUtils.WorldToCanvasPosition(world, canvas);
            // The route from world to screen to canvas must match the direct conversion to two
            // decimals, so the two helpers agree.
            var viaScreen = GenericUtils.ScreenToCanvasPosition(camera.WorldToScreenPoint(world), canvas);
            Assert.True(onCanvas.x > 100 && onCanvas.y > 0);
            Assert.Equal(viaScreen.x, onCanvas.x, 2);
            Assert.Equal(viaScreen.y, onCanvas.y, 2);

            // A 4x2 source: the first row 0, .2, .6, 1 in red, the second all 1.
            var source = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            source.SetPixels(new[] { 0, .2f, .6f, 1, 1, 1, 1, 1 }.Select(r => new Color(r, 0, 0, 1)).ToArray());
            // Resizes the shared source and returns the red channel of the chosen output pixels,
            // rounded to three places. Sizes are truncated, so scale .5 gives 2x1 and scale 2
            // gives 8x4.
            float[] Red(GenericUtils.image_filter_type filter, float scale, params int[] pixels)
            {
                var texture = GenericUtils.ResizeTexture(source, filter, scale);
                Assert.Equal(new[] { (int)(4 * scale), (int)(2 * scale) }, new[] { texture.width, texture.height });
                return pixels.Select(i => (float)Math.Round(texture.GetPixels()[i].r, 3)).ToArray();
            }
            // At half size, nearest keeps source columns 0 and 2 of the first row, which gives 0
            // and .6.
            Assert.Equal(new[] { 0, .6f }, Red(IMAGE_FILTER_NEAREST, .5f, 0, 1));
            Assert.Equal(new[] { 0, .4f }, Red(IMAGE_FILTER_AVERAGE, .5f, 0, 1));
            // In the 8-wide result, index 1 lies midway between the source's 0 and .2, giving .1,
            // and index 7 ends the first row at 1. Index 9 (row 1, column 1) lies midway between
            // that .1 and the second row's 1, giving .55.
            Assert.Equal(new[] { .1f, 1, .55f }, Red(IMAGE_FILTER_BILINEAR, 2, 1, 7, 9));
        }

        [Fact]
        public void AlgebraUtilsFindsTheTurnDirection()
        {
            // From (1, 0), turning to (0, 1) is counter-clockwise, turning to (0, -1) is
            // clockwise, and the parallel (2, 0) gives no turn.
            Assert.Equal(new[] { ROT_DIR_CCW, ROT_DIR_CW, ROT_DIR_NONE },
                new[] { new Vector2(0, 1), new Vector2(0, -1), new Vector2(2, 0) }.Select(to => AlgebraUtils.FindRotDir(new Vector2(1, 0), to)));
        }

        [Fact]
        public void AesRoundTripsAndRejectsEmptyInput()
        {
            const string text = "{\"name\":\"Zoë ☀\"}";
            var bytes = AesCryptoUtils.EncryptStringToBytes_Aes(text);
            // Encrypting the same text twice is expected to give equal bytes.
            Assert.Equal(bytes, AesCryptoUtils.EncryptStringToBytes_Aes(text));
            Assert.Equal(text, AesCryptoUtils.DecryptStringFromBytes_Aes(bytes));
            // Empty input on either side is rejected with ArgumentNullException instead of giving
            // an empty result.
            Assert.Throws<ArgumentNullException>(() => AesCryptoUtils.EncryptStringToBytes_Aes(""));
            Assert.Throws<ArgumentNullException>(() => AesCryptoUtils.DecryptStringFromBytes_Aes(new byte[0]));
        }

        [Fact]
        public void EventUtilsFindsHandlersOfDestroyedObjects()
        {
            var kept = new GameObject("Kept").AddComponent<ParticleSystem>();
            var gone = new GameObject("Gone").AddComponent<ParticleSystem>();
            Action play = kept.Play;
            // A lambda with no Unity target sits between the two handlers, so the result must skip
            // it as well as the live handler.
            play += () => { };
            play += gone.Play;
            Action<bool> show = kept.gameObject.SetActive;
            show += gone.gameObject.SetActive;
            UnityEngine.Object.Destroy(gone.gameObject);
            // Destroy takes effect at the end of the frame, so one step is needed before the
            // handler targets read as destroyed.
            EngineHost.Step();
            Assert.Equal(new Action[] { gone.Play }, play.GetNullTargets());
            Assert.Equal(new Action<bool>[] { gone.gameObject.SetActive }, show.GetNullTargets());
            // A null delegate yields an empty result rather than throwing.
            Assert.Empty(((Action)null).GetNullTargets());
        }

        [Fact]
        public void AssertConditionThrowsOnlyWhenFalse()
        {
            Utils.Assert.Condition(() => true, "never");
            Assert.Equal("broken", Assert.Throws<AssertionException>(() => Utils.Assert.Condition(() => false, "broken")).Message);
        }

        [Fact]
        public void SnapScrollRectSnapsToTheNearestItemOnceSlow()
        {
            var scroll = Scenes.Root<SnapScrollRect>("Shelf");
            scroll.content = Scenes.Ui<RectTransform>(scroll, "Content");
            for (int i = 0; i < 4; i++)
                Scenes.Ui<RectTransform>(scroll.content, "Book");
            Scenes.Activate();
            EngineHost.Step();
            // With four books the item centres sit at .125, .375, .625 and .875, and the view
            // starts on the first.
            Assert.Equal(.125f, scroll.horizontalNormalizedPosition);
            var drag = new PointerEventData(null);
            scroll.OnBeginDrag(drag);
            scroll.horizontalNormalizedPosition = .9f;
            // A fast release is not snapped: the position stays at .9 after half a second.
            scroll.velocity = new Vector2(300, 0);
            scroll.OnEndDrag(drag);
            EngineHost.Run(.5f);
            Assert.Equal(.9f, scroll.horizontalNormalizedPosition);
            // A drag that has begun but not ended also leaves the position alone.
            scroll.OnBeginDrag(drag);
            scroll.velocity = Vector2.zero;
            EngineHost.Run(.5f);
            Assert.Equal(.9f, scroll.horizontalNormalizedPosition);
            // Released slowly at .55, the nearest centre is .625; the view is on its way after .1
            // s and has arrived after .4 s.
            scroll.horizontalNormalizedPosition = .55f;
            scroll.OnEndDrag(drag);
            EngineHost.Run(.1f);
            Assert.InRange(scroll.horizontalNormalizedPosition, .56f, .62f);
            EngineHost.Run(.3f);
            Assert.Equal(.625f, scroll.horizontalNormalizedPosition);
        }

        [Fact]
        public void VfxFactoryPlaysEffectsWhereAsked()
        {
            var prefab = Scenes.Prefab<ParticleSystem>("Smoke").gameObject;
            VfxFactory Factory()
            {
                var factory = Scenes.Root<VfxFactory>("VfxFactory");
                factory._arrVfxInfo = new[] { new VfxFactory.VfxInfo { id = VfxFactory.vfx_id_type.VFX_ID_SMOKE_PUFFS_ALT, prefab = prefab } };
                Scenes.Activate();
                return factory;
            }
            // A first factory is created and destroyed, so the static CreateVfx must reach the
            // second, live one.
            UnityEngine.Object.Destroy(Factory().gameObject);
            EngineHost.Step();
            Factory();
            var rock = new GameObject("Rock").transform;
            rock.position = new Vector3(1, 0, 0);
            VfxFactory.CreateVfx(VfxFactory.vfx_id_type.VFX_ID_SMOKE_PUFFS_ALT, new Vector3(5, 0, 0), rock);
            var vfx = rock.GetChild(0);
            // The effect is parented to the rock, so the world point (5, 0, 0) under a rock at (1,
            // 0, 0) becomes local (4, 0, 0).
            Assert.Equal(new Vector3(4, 0, 0), vfx.localPosition);
            Assert.True(vfx.GetComponent<ParticleSystem>().isPlaying);
            // The instance plays; the prefab it was copied from does not.
            Assert.False(prefab.GetComponent<ParticleSystem>().isPlaying);
            // An id with no entry in the factory's list throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => VfxFactory.CreateVfx(VfxFactory.vfx_id_type.VFX_ID_NONE, Vector3.zero, null));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
