/*
 * Fills the background with pooled decorative cubes placed ahead of the player. A coroutine adds
 * one cube per second, reusing an inactive cube or creating a new one. onRestart deactivates all
 * of them so they return to the pool. The static instance is set in Start for outside access.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace QuaroNor.UI
{
    public class GalaxyBackGround2 : MonoBehaviour
    {
        public static GalaxyBackGround2 instance;
        [SerializeField]
        GameObject platformPrefab;
        [SerializeField]
        GameObject PlayerParent;
        public Transform cubeGroup;
        List<GameObject> listCube = new List<GameObject>();
        Vector3 vector3Temp = Vector3.zero;
        void Start()
        {
            instance = this;
            StartCoroutine(CoroutSpawnCube());
        }

        IEnumerator CoroutSpawnCube()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                // Spawning pauses while more than 10 cubes are active, so at most 11 are active
                // from this loop.
                if(listCube.FindAll(o => o.activeInHierarchy == true).Count >10)
                {
                    continue;
                }            
                SpawnCube();
            }
        }
        
        public Transform SpawnCube()
        {
            Transform cube = GetPooledCube();
            
            // Picks a spot in a 20 by 20 square. A spot in the central 10 by 10 area is shifted by
            // 5 away from the centre on both axes so it lands outside the middle; for example
            // (2, -3) becomes (7, -8).
            float x = UnityEngine.Random.Range(-1f * 10, 1f * 10);
            float y = UnityEngine.Random.Range(-1f * 10, 1f * 10);
            if(x >= -5 &&x <=5 && y >= -5 && y <= 5)
            {
                y += y < 0 ? -5 : 5;
                x += x < 0 ? -5 : 5;
            }
            vector3Temp.x = x;
            vector3Temp.y = y;
            // The int overload of Random.Range excludes the upper bound, so cubes sit 30 to 79
            // units beyond the player's z.
            vector3Temp.z = PlayerParent.transform.position.z + UnityEngine.Random.Range(30,80);
            
            cube.position = vector3Temp;
            return cube;
        }
        public void onRestart()
        {
            for (int i = 0; i < listCube.Count; i++)
            {
                listCube[i].SetActive(false);
            }
        }
        /// <summary>
        /// Random scale is set only when a cube is first created, so reused cubes keep their size.
        /// The shared scratch vector is written here before SpawnCube fills it with the position.
        /// </summary>
        Transform GetPooledCube()
        {
            GameObject cube = listCube.Find(o => o.activeInHierarchy == false);
            if (cube == null)
            {
                cube = Instantiate(platformPrefab);
                cube.name = "bgCube";
                cube.transform.SetParent(cubeGroup, true);
                listCube.Add(cube);
                vector3Temp.x = UnityEngine.Random.Range(0.03f, 0.08f);
                vector3Temp.y = UnityEngine.Random.Range(0.03f, 0.08f);
                vector3Temp.z = UnityEngine.Random.Range(0.2f, 0.6f);
                cube.transform.localScale = vector3Temp;
            }

            cube.SetActive(true);
            return cube.transform;
        }
    }
}
