/*
 * Plays a short scripted scene. Once resources are loaded, it lays out a crowd of pooled character
 * models from a fixed position table. It then places two more figures past the end of the crowd,
 * and their attack and death animations and sounds fire after a delay. Each frame the crowd walks
 * toward +z while the camera pulls back along -z. When the camera passes 20 units beyond the last
 * crowd position, the scene switches to a second step that loads the next scene and narrows the
 * field of view. The integer step alone decides which camera behaviour runs, and the base class
 * calls OnUpdate only after Initialize has been called.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.Native;
using Client.Framework.Pools;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Framework.Vender;

namespace Client.Game.Scene
{
    public class OpeningScene : SceneBase
    {
        [SerializeField] private Camera camera;

        [SerializeField] private GameObject movieHumanPrefab;
        [SerializeField] private List<Material> materialList;
        [SerializeField] private Material zombieMaterial;

        [SerializeField] private Transform humanRoot;

        /// <summary>
        /// Only the crowd spawned from positionList is kept here; the attacker and victim figures
        /// are not added, so _HumanMove leaves them in place.
        /// </summary>
        private List<Transform> humanList = new List<Transform>();
        /// <summary>
        /// Units per second the crowd walks along +z; replaced by the MovieDebugSpeed preference
        /// when that value is positive.
        /// </summary>
        private float speed = 10;
        private float cameraSpeed = 40;
        private float fovSpeed = 80;
        /// <summary>
        /// Seconds after the resources-loaded callback before the attack and death animations and
        /// their sounds start.
        /// </summary>
        private float waitTime = 2;


        /// <summary>
        /// 0 while the camera is pulling back, 1 once the scene load has been requested; nothing
        /// sets it back to 0.
        /// </summary>
        private int step = 0;

        /// <summary>
        /// Local spawn positions under humanRoot, one crowd member per entry; the last entry's z
        /// (-89) also anchors the attacker, the victim and the camera stop point.
        /// </summary>
        private List<Vector3> positionList = new List<Vector3>()
        {
            new Vector3(0, 0, 0),
            new Vector3(5, 0, -1),
            new Vector3(-5, 0, 3),
            new Vector3(-4, 0, -5),
            new Vector3(4, 0, -4),
            new Vector3(1.5f, 0, -3),
            new Vector3(3, 0, 0),
            new Vector3(-6, 0, -8),
            new Vector3(-2, 0, -6),
            new Vector3(1, 0, -16),
            new Vector3(-4.5f, 0, -19),
            new Vector3(4, 0, -15),
            new Vector3(-4, 0, -25),
            new Vector3(4, 0, -24),
            new Vector3(1.5f, 0, -23),
            new Vector3(3, 0, -30),
            new Vector3(-6, 0, -38),
            new Vector3(-2, 0, -36),
            new Vector3(1, 0, -46),
            new Vector3(-4.5f, 0, -49),
            new Vector3(4, 0, -45),
            new Vector3(1, 0, -56),
            new Vector3(-4.5f, 0, -59),
            new Vector3(4, 0, -55),
            new Vector3(-4, 0, -65),
            new Vector3(4, 0, -64),
            new Vector3(1.5f, 0, -63),
            new Vector3(3, 0, -70),
            new Vector3(-6, 0, -78),
            new Vector3(-2, 0, -76),
            new Vector3(1, 0, -86),
            new Vector3(-4.5f, 0, -89),
            new Vector3(4, 0, -85),
        };

        static Action afk;

        string[] seList = new string[]{ "se1_attack", "se2_dead1", "se3_panic", "horror_pianochord1" };
        
        public override void Initialize()
        {
            Debug.Log("MovieScene.Initalize");
            
            // Registers an empty handler, so the Android back key does nothing in this scene.
            AndroidBackKey.Instance.Set(() =>
            {
                
            });

            if (PlayerPrefsEx.GetInt("MovieDebugSpeed", 0) > 0)
            {
                speed = PlayerPrefsEx.GetInt("MovieDebugSpeed", 0);
            }
            
            SoundManager.Instance.Initialize();
            SoundManager.Instance.LoadSE( seList );

            SoundManager.Instance.LoadBGM( "death_sound1");

            // Sound setup, spawning and the fade-in all run only inside the resource manager's
            // loaded callback, after the load requests above.
            ResourceManager.Instance.ResourcesLoaded(() =>
            {
                SoundManager.Instance.SetSE(seList);
                
                SoundManager.Instance.SetBGM("death_sound1");
                
                SoundManager.Instance.PlayBGM("death_sound1", false);
                
                for (int i = 0; i < positionList.Count; i++)
                {
                    Transform human = ObjectPool.Instance.CreateGameObject<Transform>(movieHumanPrefab);
                    human.SetParent(humanRoot);
                    human.localPosition = positionList[i];
                    // Materials cycle through the first three entries of materialList, so that
                    // list needs at least three items.
                    human.GetComponentInChildren<SkinnedMeshRenderer>().material = materialList[i % 3];

                    // Motion choice is i % 3 for the first eleven members and i % 2 afterwards;
                    // e.g. i = 10 gives Motion1, i = 11 gives Motion1, i = 12 gives Motion0.
                    var motionNo = i % 3;
                    if (i > 10)
                    {
                        motionNo = i % 2;
                    }
                    var animationKey = "Motion" + motionNo;
                    // A random 0 to 0.3 second delay per member keeps the crowd's animations from
                    // starting in lockstep.
                    CoroutineCommon.CallWaitForSeconds(AMath.FRand(0, 0.3f), () =>
                    {
                        human.GetComponentInChildren<AnimationObserver>().PlayTransition(animationKey);
                    });
                    
                    humanList.Add(human);
                }

                {
                    // The attacker stands 30 units past the last crowd position (z = -89 - 30 =
                    // -119) and is turned 180 degrees about y relative to the crowd.
                    Vector3 attackPosition = new Vector3(0,0,positionList[positionList.Count - 1].z - 30);
                    Transform human = ObjectPool.Instance.CreateGameObject<Transform>(movieHumanPrefab);
                    human.SetParent(humanRoot);
                    human.localPosition = attackPosition;
                    human.localRotation = Quaternion.Euler(0,180,0);
                    human.GetComponentInChildren<SkinnedMeshRenderer>().material = zombieMaterial;

                    CoroutineCommon.CallWaitForSeconds(waitTime, () =>
                    {
                        var animationObserver = human.GetComponentInChildren<AnimationObserver>();

                        animationObserver.PlayTransition("Attack");
                        
                        SoundManager.Instance.PlaySE("se1_attack");
                        SoundManager.Instance.PlaySE("se2_dead1");

                    });
                }

                {
                    // The victim sits 2 units further (z = -121), keeps the default rotation and
                    // the prefab's own material, and its Dead transition fires on the same
                    // waitTime delay as the attack.
                    Vector3 deathPosition = new Vector3(0,0,positionList[positionList.Count - 1].z - 32);
                    Transform human2 = ObjectPool.Instance.CreateGameObject<Transform>(movieHumanPrefab);
                    human2.SetParent(humanRoot);
                    human2.localPosition = deathPosition;
                    
                    CoroutineCommon.CallWaitForSeconds(waitTime, () =>
                    {
                        var animationObserver = human2.GetComponentInChildren<AnimationObserver>();

                        animationObserver.PlayTransition("Dead");
                    });
                }


                SceneManager.Instance.FadeIn(0.25f, "ColorFadeTransition");
                
                SoundManager.Instance.PlaySE("se3_panic");
            });
        }

        public override void OnUpdate()
        {
            _HumanMove();

            if(step == 0) 
            {
                // The camera pulls back at cameraSpeed (40 units per second) whether or not the
                // crowd has spawned yet.
                camera.transform.localPosition += Vector3.back * cameraSpeed * Time.deltaTime;

                // The threshold is 20 units past the last crowd position, z = -109; the camera is
                // then snapped to exactly (0, 1, -109), removing any overshoot from a long frame.
                if (camera.transform.localPosition.z <= positionList[positionList.Count - 1].z - 20)
                {
                    // Switching step before loading means the Load request is issued once, not on
                    // every following frame.
                    step = 1;
                    camera.transform.localPosition = new Vector3(0, 1, positionList[positionList.Count - 1].z - 20);
                    SceneManager.Instance.Load("ZombieScene", 0.25f, "ColorFadeTransition");
                }
            }
            else
            {
                // While the next scene loads, the field of view narrows at 80 degrees per second
                // and is clamped at 10; e.g. starting from 60 it reaches the clamp after 0.625 s.
                camera.fieldOfView -= fovSpeed * Time.deltaTime;

                if (camera.fieldOfView <= 10)
                {
                    camera.fieldOfView = 10;
                }
            }
        }
    
        /// <summary>
        /// Moves every crowd member forward by speed * deltaTime in local space.
        /// </summary>
        private void _HumanMove()
        {
            foreach (Transform one in humanList)
            {
                one.localPosition += Vector3.forward * speed * Time.deltaTime;
            }
        }
    }
}
