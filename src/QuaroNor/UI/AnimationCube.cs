/*
 * Animates one platform cube and its landing effects with DOTween. DoPosition sends the cube and
 * an active head cube 100 units along local Z. It then tweens them back to one unit short of their
 * places and settles them. After that it activates the PerfectPoint on a sibling named
 * ComboHolder. onJumpIn records the player as the reference for the trail and dips the player's
 * nested child and the cube's active siblings. onJumpOut, when graphics settings allow, fires the
 * perfect effect and spawns a fading landing aura. All effect positions are in this object's local
 * space, just above the cube's top face.
 */
using UnityEngine;
using DG.Tweening;
using QuaroNor;

namespace QuaroNor.UI
{
    public class AnimationCube : MonoBehaviour
    {
        public Transform cube;
        public Transform headCube;
        /// <summary>
        /// Set by onJumpIn; updateEffectPosition moves the trail to follow this transform.
        /// </summary>
        Transform movementReference;
        /// <summary>
        /// True from createTrail until the followed position passes the cube's front edge.
        /// </summary>
        bool shadowMoving;

        Transform trail;
        Transform shadow;
        public GameObject landingPrefab;
        public GameObject shadowPrefab;
        float platformHeight;
        float animTime = 0.8f;
        internal GameObject completionPoint;

        public float posShowGuideLight;
        internal Transform perfectPoint;

        void OnEnable()
        {
            StopAllCoroutines();
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        void createTrail(Vector3 impactPoint, GameObject prefab)
        {
			// Only one trail per cube: a second call, or a null prefab, does nothing.
			if (trail != null || prefab == null) {
				return;
			}
            
            trail = Instantiate(prefab, transform, false).transform;
			trail.localPosition = impactPoint;
            shadowMoving = true;
        }

        void createJumpingAura(Vector3 impactPoint, GameObject prefab)
        {
            GameObject jumpingAura = Instantiate(prefab);
            jumpingAura.transform.SetParent(transform);
			jumpingAura.transform.localPosition = impactPoint;
            jumpingAura.transform.localEulerAngles = new Vector3(90, 0, 0);
            // The aura fades in over 0.2 s, holds for 0.5 s, fades out over 0.8 s and is then
            // destroyed, about 1.5 s in all. The prefab must carry a SpriteRenderer.
            jumpingAura.GetComponent<SpriteRenderer>().DOFade(1f, 0.2f).OnComplete(() =>
            jumpingAura.GetComponent<SpriteRenderer>().DOFade(0f, 0.8f).SetDelay(0.5f).OnComplete(() =>
                {
                    Destroy(jumpingAura);
                })
            );
            jumpingAura.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            jumpingAura.transform.DOScale(0.75f, 0.2f);
        }

        Vector3 getImpactPoint(Transform player)
        {
            // Example: a cube at local y 1 with scale y 0.5 gives height 1 + 0.25 + 0.01 = 1.26,
            // just above the top face. Zeroing x keeps the point on the cube's centre line, while
            // z follows the player.
            float cubeSize = cube.localScale.y;
            float height = cube.localPosition.y + cubeSize / 2 + 0.01f;
            Vector3 impactPoint = transform.InverseTransformPoint(player.position);
            impactPoint.x = 0;
            impactPoint.y = height;
            return impactPoint;
        }

        /// <summary>
        /// Called when jumping in.
        /// </summary>
        /// <param name="player">Player.</param>
        public void onJumpIn(Transform player)
        {
            movementReference = player;
            Vector3 impactPoint = getImpactPoint(player);
            // Completing any running tween with id 911 lets a new relative dip start from the
            // rested position instead of stacking on a half-finished one.
            DOTween.Kill(911, true);
            player.GetChild(0).GetChild(0).
            DOLocalMoveY(-0.2f, 0.07f)
                .SetRelative()
                .SetId(911).SetLoops(2, LoopType.Yoyo);
            // The cube itself is among these children. These tweens carry no id, so the Kill above
            // doesn't touch them.
            for (int i = 0; i < cube.parent.childCount; i++)
            {
                Transform child = cube.parent.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    child.DOLocalMoveY(-0.2f, 0.07f)
					.SetRelative()
					.SetLoops(2, LoopType.Yoyo);	
                }
            }
        }

        void onGetPerfect()
        {
            if(perfectPoint != null )
            {
                perfectPoint.GetComponent<PerfectPoint>().onGetPerfect();
            }
            else
            {
                Debug.LogError("No perfect point");
            }
        }

        internal void onJumpOut(Transform player, bool isPerfect)
        {
            // The perfect effect and the aura are both skipped when graphicLevel is 0 or below or
            // jumpEffect is off.
            if (GameSystem.graphicLevel > 0 && GameSystem.instance.jumpEffect)
            {
                if(isPerfect)
                {
                    onGetPerfect();
                }
                Vector3 impactPoint = getImpactPoint(player);
                createJumpingAura(impactPoint, landingPrefab);
            }
        }

        void updateEffectPosition()
        {

            if (shadowMoving && movementReference != null && trail != null)
            {
                Vector3 effectPos = transform.InverseTransformPoint(movementReference.position);
                // The cube's front face along local z. Example: z 2 with scale z 3 gives 3.5. Once
                // the reference passes that edge, the trail stays clamped there and stops
                // following.
                float cubeEdge = cube.localPosition.z + cube.localScale.z / 2;
                if (effectPos.z > cubeEdge)
                {
                    effectPos.z = cubeEdge;
                    shadowMoving = false;
                }
                effectPos.y = trail.localPosition.y;
                trail.localPosition = effectPos;
            }
        }

        public void DoPosition()
        {
            StopAllCoroutines();
            flyFoward();
        }

        void flyIn()
        {
            cube.gameObject.SetActive(true);
            // The tweens start from five times the cube's x and y and ease back, so local (1, 2)
            // starts at (5, 10).
            Vector3 offSet = new Vector3(cube.localPosition.x * 5, cube.localPosition.y * 5, 0);
            cube.DOLocalMoveX(offSet.x, animTime).From().SetEase(Ease.OutExpo);
            cube.DOLocalMoveY(offSet.y, animTime).From().SetEase(Ease.OutExpo).OnComplete(() =>
            {
                Transform points = cube.parent.Find("ComboHolder");
                if (points != null)
                {
                    points.GetComponent<PerfectPoint>().activate();
                }
            });
        }

        void flyFoward()
        {
            cube.gameObject.SetActive(true);
            float targetZ = cube.localPosition.z;

            // Example: a target z of 4 jumps to 104, tweens to 3 in 0.8 s, then settles at 4 in
            // 0.1 s. Only after that is ComboHolder activated.
            cube.localPosition += Vector3.forward * 100;
            cube.DOLocalMoveZ(targetZ - 1, animTime).SetEase(Ease.InQuad).OnComplete(() =>
            {
                cube.DOLocalMoveZ(targetZ, 0.1f).SetEase(Ease.InQuad).OnComplete(() =>
                {
                    Transform points = cube.parent.Find("ComboHolder");
                    if (points != null)
                    {
                        points.GetComponent<PerfectPoint>().activate();
                    }
                });
            });
            if (headCube != null)
            {
                if (headCube.gameObject.activeInHierarchy)
                {
                    float headTargetZ = headCube.localPosition.z;
                    headCube.localPosition += Vector3.forward * 100;
                    headCube.DOLocalMoveZ(headTargetZ - 1, animTime).SetEase(Ease.InQuad).OnComplete(() =>
                    {
                        headCube.DOLocalMoveZ(headTargetZ, 0.1f).SetEase(Ease.InQuad);
                    });
                }
            }
        }

        /// <summary>
        /// Dips tf 0.2 down and back in two 0.07 s tweens, then calls callback if one is given.
        /// </summary>
        void pushDown(Transform tf, TweenCallback callback = null)
        {
            tf.DOLocalMoveY(-0.2f, 0.07f).SetRelative(true).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                tf.DOLocalMoveY(0.2f, 0.07f).SetRelative(true).SetEase(Ease.InQuad).OnComplete(callback);
            });
        }

    }

}
