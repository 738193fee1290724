// Part of the stand-in for the Unity player: the gameplay scenes TwistTheme1 and TwistTheme2 (the track, the ball rig,
// the HUD), with the platform prefabs, and the Resources prefabs "ComboHolder 2" (perfect point) and "Tutorial".
using System.Collections.Generic;
using System.Linq;
using QuaroNor;
using QuaroNor.TwistTheBall;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // A platform body is a unit cube scaled to a lane's width, a thickness and a length (GameManager sets the length).
        static readonly Vector3 PlatformBody = new Vector3(1.5f, 0.5f, 1);
        // A rapid platform keeps its own length: the shortest gap (EMThreshold 0.35 s at speed 5) plus head and tail.
        const float RapidPlatformLength = 2.75f;

        static void TwistTheme1()
        {
            Track();
            var director = Kit.Root<Theme1Director>("Theme1Director");
            director.runtimeColors = Colors(2);
            director.comboColors = Colors(3);
        }

        static void TwistTheme2()
        {
            Player player = Track();
            var director = new GameObject("Theme2Director").AddComponent<Theme2Director>();
            director.player = player;
            director.runtimeColors = Colors(2);
            director.comboColors = Colors(3);
            Kit.Fill(director);
            Kit.Root<GridMoving>("Grid");
            GameObject ground = Kit.Child(null, "GroundCam", typeof(Camera));
            ground.tag = "GroundCam";
            Kit.Child(ground.transform, "SkylineMark");
        }

        /// <summary>What both themes hold: the ball rig, the start platform, GameManager with its prefabs, the HUD and the
        /// touch input.</summary>
        static Player Track()
        {
            // The rig moves forward and turns to the lanes. The ball hangs 3 units below the axis; its collider is named
            // "Sphere" (the finish line and the pickups look for it) and landings bounce child(0).child(0).
            GameObject rig = Kit.Child(null, "PlayerRig", typeof(MoveForward));
            GameObject sphere = Kit.Child(rig.transform, "Sphere", typeof(SphereCollider));
            sphere.transform.localPosition = Vector3.down * 3;
            Kit.Child(Kit.Child(sphere.transform, "Ball").transform, "Model");
            var player = sphere.AddComponent<Player>();
            player.transformParent = rig.transform;
            GameObject camera = Kit.Child(rig.transform, "Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            // Behind the ball: hides the platforms it has passed, so the pool has free ones.
            GameObject destroyer = Kit.Child(rig.transform, "Destroyer", typeof(BoxCollider), typeof(Destroyer));
            destroyer.transform.localPosition = Vector3.back * 5;
            destroyer.GetComponent<BoxCollider>().isTrigger = true;
            destroyer.GetComponent<BoxCollider>().size = new Vector3(20, 20, 1);

            // The start platform, 20 long under the ball, a platform like the others (a tap on it is judged as on one);
            // GameManager puts its body at the platforms' height.
            var start = new GameObject("CubeStart").AddComponent<AnimationCube>();
            start.transform.position = Vector3.forward * 5;
            start.cube = Body(start.transform, "Cube0", 20);
            start.landingPrefab = Landing();

            var manager = new GameObject("GameManager").AddComponent<GameManager>();
            var items = manager.gameObject.AddComponent<ItemManager>();
            items.diamondPrefab = Pickup("Diamond");
            items.checkPointPrefab = Pickup("CheckPointItem");
            manager.platformPrefab = Kit.Prefab(() => Platform(1, true));
            manager.prefabRapidPlatform = Kit.Prefab(() => Platform(RapidPlatformLength, false));
            manager.player = player;
            manager.firstPlatform = start.transform;
            manager.mainCam = camera.transform;
            manager.cameraMenu = Kit.Child(null, "CameraMenu", typeof(Camera));
            manager.completionPoint = FinishLine();

            // The HUD: CanvasManager under its camera, with ComboDirector on the same object.
            GameObject canvas = Kit.Child(Kit.Child(null, "HudCamera", typeof(Camera)).transform, "Canvas", typeof(RectTransform), typeof(Canvas));
            var hud = canvas.AddComponent<CanvasManager>();
            var combo = canvas.AddComponent<ComboDirector>();
            hud.gameManager = manager;
            hud.player = player;
            hud.menu = Kit.Child(canvas.transform, "Menu", typeof(RectTransform), typeof(CanvasGroup));
            GameObject diamond = Kit.Child(canvas.transform, "Diamond", typeof(RectTransform));
            Kit.Child(diamond.transform, "Icon", typeof(Image));
            Kit.Child(diamond.transform, "Count", typeof(Text));
            Kit.Inspector(hud, "diamond", diamond);
            GameObject progress = Kit.Child(canvas.transform, "CheckPointProgress", typeof(RectTransform), typeof(CanvasGroup));
            Kit.Child(progress.transform, "Bg", typeof(RectTransform));
            Kit.Child(progress.transform, "Handler", typeof(RectTransform));
            GameObject stars = Kit.Child(progress.transform, "CheckPoint", typeof(RectTransform));
            for (int i = 1; i <= 3; i++) Kit.Child(stars.transform, "CheckPoint " + i, typeof(Image));
            Kit.Child(progress.transform, "Cover", typeof(Image));
            Kit.Inspector(hud, "checkPointProgress", progress);
            Kit.Inspector(hud, "progressSeedPrefab", Kit.Prefab(() => Kit.Child(null, "ProgressSeed", typeof(RectTransform), typeof(Image), typeof(TrailRenderer))));
            Kit.Inspector(hud, "starSeedPrefab", Kit.Prefab(() => Kit.Child(null, "StarSeed", typeof(RectTransform), typeof(Image))));
            Kit.Inspector(hud, "diamondSeedPrefab", Kit.Prefab(() => Kit.Child(null, "DiamondSeed", typeof(RectTransform), typeof(Image))));
            combo.comboGreeting = Kit.Child(canvas.transform, "ComboGreeting", typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            combo.comboGainPrefab = Kit.Prefab(() => Kit.Child(null, "ComboGain", typeof(RectTransform), typeof(Text), typeof(CanvasGroup)));
            Kit.Fill(hud);
            Kit.Fill(combo);
            manager.canvasManager = hud;
            manager.comboDirector = combo;
            Kit.Fill(manager);

            Kit.Root<InputTouch>("InputTouch").gameObject.tag = "InputTouch";
            return player;
        }

        static Transform Body(Transform platform, string name, float length)
        {
            Transform body = Kit.Child(platform, name, typeof(MeshRenderer), typeof(BoxCollider)).transform;
            body.localScale = new Vector3(PlatformBody.x, PlatformBody.y, length);
            return body;
        }

        /// <summary>A platform prefab: child 0 "Cube0" is the body, child 1 "Cube1" the head piece shown after a continue.</summary>
        static GameObject Platform(float length, bool head)
        {
            var platform = new GameObject("Platform").AddComponent<AnimationCube>();
            platform.cube = Body(platform.transform, "Cube0", length);
            if (head)
            {
                platform.headCube = Body(platform.transform, "Cube1", 1);
                platform.headCube.gameObject.SetActive(false);
            }
            platform.landingPrefab = Landing();
            return platform.gameObject;
        }

        static GameObject Landing() => Kit.Prefab(() => Kit.Child(null, "Landing", typeof(SpriteRenderer)));

        static GameObject Pickup(string name) => Kit.Prefab(() =>
        {
            GameObject item = Kit.Child(null, name, typeof(BoxCollider), typeof(ItemPickup));
            item.GetComponent<BoxCollider>().isTrigger = true;
            return item;
        });

        /// <summary>The finish sign, moved onto the last platform by GameManager; the ball enters its trigger.</summary>
        static GameObject FinishLine()
        {
            var finish = Kit.Root<EndlessCheckPoint>("CompletionPoint");
            finish.bg.AddComponent<SpriteRenderer>();
            var box = finish.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(4, 4, 1);
            finish.gameObject.SetActive(false);
            return finish.gameObject;
        }

        /// <summary>Distinct colour packs, as many as the theme directors cycle through.</summary>
        static List<ColorPack> Colors(int count)
            => Enumerable.Range(0, count).Select(i => new ColorPack { skyBackground = new SkyBackground(Color.black, Color.black) }).ToList();

        static GameObject ComboHolder()
        {
            var point = Kit.Child(null, "ComboHolder 2", typeof(SpriteRenderer)).AddComponent<PerfectPoint>();
            point.beatDancer = Kit.Child(point.transform, "BeatDancer", typeof(SpriteRenderer)).transform;
            return point.gameObject;
        }

        static GameObject Tutorial()
        {
            var tutorial = Kit.Root<TutorialController>("Tutorial");
            tutorial.gameObject.AddComponent<CanvasGroup>();
            return tutorial.gameObject;
        }
    }
}
