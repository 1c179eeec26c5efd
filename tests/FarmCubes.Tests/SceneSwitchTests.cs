/*
 * Tests for M3SceneManager.LoadScene against scenes registered with the headless player, whose
 * builders place a ProbeScene in a scene holder. On a switch, the old camera is renamed PrevCamera
 * and a mini loader is shown. The new scene is built and receives the load parameter through Init,
 * and then the loader and the old camera are removed. A later switch calls AboutToDestroy on the
 * old scene and destroys it. A second request made while a load is running is dropped.
 */
using FarmCubesHost;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class SceneSwitchTests
    {
        /// <summary>A scene script that records what the scene manager asks of it.</summary>
        public class ProbeScene : M3BaseScene
        {
            public string InitParam;
            public bool AboutToDestroyCalled;

            public override void Init(string param = null) { InitParam = param; }
            public override void AboutToDestroy() { AboutToDestroyCalled = true; }
        }

        [Fact]
        public void LoadScene_replaces_the_previous_scene_under_a_mini_loader_and_inits_the_new_one()
        {
            Engine.Fresh();
            Scenes.BuildStartup();
            GameObject startupCamera = GameObject.Find("Camera");
            ProbeScene first = null, second = null;
            // Each builder runs when its scene is loaded and keeps the ProbeScene it creates for
            // the assertions.
            HeadlessPlayer.RegisterScene("First", () => first = Scenes.SceneHolder<ProbeScene>());
            HeadlessPlayer.RegisterScene("Second", () =>
            {
                second = Scenes.SceneHolder<ProbeScene>();
                // Moving this camera to (3, 4) lets the input check show that input positions are
                // computed through the new scene's camera.
                second.MainCamera.transform.position = new Vector3(3, 4, -10);
            });

            M3SceneManager.GetInstance().LoadScene("First", "level 7");
            // The old camera is renamed at once, which leaves the name Camera free for the new
            // scene's camera.
            Assert.Equal("PrevCamera", startupCamera.name);
            Assert.NotNull(GameObject.Find("MiniLoader(Clone)"));
            HeadlessPlayer.RunFrames(6);

            // Unity's == reports the destroyed startup camera as null.
            Assert.True(startupCamera == null);
            Assert.Equal("level 7", first.InitParam);
            Assert.Same(first.MainCamera.gameObject, GameObject.Find("Camera"));
            Assert.Null(GameObject.Find("MiniLoader(Clone)"));

            M3SceneManager.GetInstance().LoadScene("Second");
            HeadlessPlayer.RunFrames(6);

            Assert.True(first.AboutToDestroyCalled);
            Assert.True(first == null);
            Assert.Same(second, GameObject.Find("SceneHolder").GetComponent<M3BaseScene>());
            HeadlessPlayer.MoveMouse(Screen.width / 2, Screen.height / 2);
            HeadlessPlayer.RunFrame();
            // The screen centre maps to the camera's own x and y, so the input position is (3, 4).
            Assert.Equal(new Vector2(3, 4), M3InputManager.GetInstance().GetInputPosition());
        }

        [Fact]
        public void A_scene_asked_for_while_another_loads_is_dropped()
        {
            Engine.Fresh();
            Scenes.BuildStartup();
            int built = 0;
            HeadlessPlayer.RegisterScene("First", () => Scenes.SceneHolder<ProbeScene>());
            HeadlessPlayer.RegisterScene("Second", () => built++);

            M3SceneManager.GetInstance().LoadScene("First");
            // This request arrives while First is still loading and is ignored, so Second's
            // builder never runs and built stays 0.
            M3SceneManager.GetInstance().LoadScene("Second");
            HeadlessPlayer.RunFrames(10);

            Assert.Equal(0, built);
        }
    }
}
