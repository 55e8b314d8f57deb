/*
 * Drives the player's touch controls on a hand-built island: a large sphere as tagged ground, two
 * rocks sharing a stone material, and the movement controller and tap movement added at runtime.
 * Hold mode turns touches into a move vector, swaps the capsule's friction material and sets the
 * animator flag. Meanwhile the camera follows and makes a rock between it and the player
 * transparent. Tap mode sends the NavMeshAgent to the touched ground point. The mode is chosen by
 * how long a touch lasts and whether controls are locked.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Mode = PlayerMovementController.MovementMode;

namespace EvnoVia.Tests
{
    public class MovementTests : GameTest
    {
        /// <summary>
        /// These are separate instances, so a test can tell by reference which one the character
        /// put on its capsule.
        /// </summary>
        readonly PhysicMaterial m_Slide = new PhysicMaterial(), m_Grip = new PhysicMaterial();
        readonly Material m_Stone = new Material();
        /// <summary>
        /// m_Rock sits between the camera and the player, and m_FarRock lies ahead of the player.
        /// Only the first should turn transparent.
        /// </summary>
        MeshRenderer m_Rock, m_FarRock;

        /// <summary>The island past its intro with ground, the movement controller, tap movement, a rock between camera and player and one beyond.</summary>
        Player Island()
        {
            // movementMode is static, so it is reset here to keep one test's mode from carrying
            // into the next.
            PlayerMovementController.movementMode = Mode.Hold;
            Scenes.Register();
            Scenes.Island();
            Returning();
            var ground = Scenes.Root<SphereCollider>("Ground");
            ground.tag = "Ground";
            // A sphere of radius 100 centred 100 below the origin has its top surface at y = 0,
            // where the player stands.
            ground.radius = 100;
            ground.transform.position = new Vector3(0, -100, 0);
            MeshRenderer Rock(Vector3 at)
            {
                var rock = Scenes.Root<MaterialBackup>("Rock").gameObject;
                rock.AddComponent<SphereCollider>();
                rock.transform.position = at;
                rock.GetComponent<MeshRenderer>().materials = new[] { m_Stone };
                return rock.GetComponent<MeshRenderer>();
            }
            m_Rock = Rock(new Vector3(0, 1, -2.5f));
            m_FarRock = Rock(new Vector3(0, -0.7f, 1.9f));
            Scenes.Activate();
            var player = CharacterLookup.Instance.Player;
            // ThirdPersonCharacter keeps its friction materials in private fields. They are set by
            // reflection so the capsule's material can be compared with these instances.
            foreach (var (field, material) in new[] { ("m_zeroFrictionMat", m_Slide), ("m_maxFrictionMat", m_Grip) })
                typeof(ThirdPersonCharacter).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player.GetComponent<ThirdPersonCharacter>(), material);
            player.gameObject.AddComponent<PlayerMovementController>();
            var reticule = new GameObject("Reticule");
            // TapMovement spawns its marker from this prefab, and after a tap the marker appears
            // as "Reticule(Clone)".
            EngineHost.RegisterAsset("prefabs/Reticule", reticule);
            player.gameObject.AddComponent<TapMovement>().reticulePrefab = reticule;
            EngineHost.Run(0.1f);
            // Stopping the opening conversation leaves the controls free for touches.
            StoryManager.Instance.StopConversation();
            return player;
        }

        /// <summary>
        /// Touches are given as world points and projected through the main camera, so each lands
        /// on the screen spot that looks at that point.
        /// </summary>
        static void Press(TouchPhase phase, Vector3 at) => EngineHost.SetTouches(new Touch { phase = phase, position = Camera.main.WorldToScreenPoint(at) });

        /// <summary>Holding ahead walks the player forward on the slippery material, holding aside turns it, letting go grips; the camera follows and sees through only the rock in front.</summary>
        [Fact]
        public void HoldWalksAndCameraFollows()
        {
            var player = Island();
            var control = player.GetComponent<ThirdPersonUserControl>();
            var capsule = player.GetComponent<CapsuleCollider>();
            Assert.Equal("Transparent", m_Rock.materials[0].name);
            Assert.Same(m_Stone, m_FarRock.materials[0]);
            Press(TouchPhase.Began, new Vector3(0, 0, 3));
            EngineHost.Step();
            Press(TouchPhase.Moved, new Vector3(0, 0, 3));
            EngineHost.Run(0.5f);
            Assert.Equal(Mode.Hold, PlayerMovementController.movementMode);
            Assert.True(control.MoveVec.z > 0.5f && control.MoveVec.x == 0);
            Assert.True(player.GetComponent<Animator>().GetBool("isMoving"));
            Assert.Same(m_Slide, capsule.material);
            // A touch to the right steers the player, and after half a second its heading lies
            // between 45 and 90 degrees.
            Press(TouchPhase.Moved, new Vector3(1, 0, 0));
            EngineHost.Run(0.5f);
            Assert.InRange(player.transform.eulerAngles.y, 45, 90);
            // An empty touch list ends the hold: the grip material returns and isMoving clears.
            EngineHost.SetTouches();
            EngineHost.Step();
            Assert.Same(m_Grip, capsule.material);
            Assert.False(player.GetComponent<Animator>().GetBool("isMoving"));
            // After the player moves 3 along x and a second passes, the camera reaches x 3 to two
            // decimals. The near rock, no longer in the way, gets its stone material back.
            player.transform.position = new Vector3(3, 0, 0);
            EngineHost.Run(1);
            Assert.Equal(3, Camera.main.transform.position.x, 2);
            Assert.Same(m_Stone, m_Rock.materials[0]);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>A quick tap sends the agent to the ground point with a marker; a touch held past the threshold is hold and stops it; arriving hands back to hold; a touch gap forgets the tap; locked ignores touches.</summary>
        [Fact]
        public void TapAndHoldModes()
        {
            var player = Island();
            var agent = player.GetComponent<NavMeshAgent>();
            var target = new Vector3(0, 0, 3);
            // Each tap is Began, a hold of the given seconds, Ended, then a frame with no touches.
            // A 0.1 s touch counts as a tap and a 0.3 s touch as a hold, so the threshold lies
            // between the two.
            void Tap(float seconds)
            {
                Press(TouchPhase.Began, target);
                EngineHost.Step();
                Press(TouchPhase.Moved, target);
                EngineHost.Run(seconds);
                Press(TouchPhase.Ended, target);
                EngineHost.Step();
                EngineHost.SetTouches();
                EngineHost.Step();
            }
            // Began, then a frame with no touches, then a lone Ended is not a tap. The gap
            // discards the pending touch, so the mode stays Hold.
            Press(TouchPhase.Began, target);
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Step();
            Press(TouchPhase.Ended, target);
            EngineHost.Step();
            Assert.Equal(Mode.Hold, PlayerMovementController.movementMode);
            Tap(0.1f);
            Assert.Equal(Mode.Tap, PlayerMovementController.movementMode);
            Assert.Equal(3, agent.destination.z, 0);
            Assert.False(agent.isStopped);
            Assert.True(GameObject.Find("Reticule(Clone)"));
            EngineHost.Run(0.5f);
            Assert.True(player.GetComponent<Animator>().GetBool("isMoving"));
            Tap(0.3f);
            Assert.Equal(Mode.Hold, PlayerMovementController.movementMode);
            Assert.True(agent.isStopped);
            Tap(0.1f);
            // Placing the player on the destination counts as arrival, which hands control back to
            // Hold.
            player.transform.position = agent.destination;
            EngineHost.Run(1);
            Assert.Equal(Mode.Hold, PlayerMovementController.movementMode);
            // With controls disabled, a tap moves nothing and the mode reads Locked.
            player.SetControlsEnabled(false);
            Tap(0.1f);
            Assert.Equal(Mode.Locked, PlayerMovementController.movementMode);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
