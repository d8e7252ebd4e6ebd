/*
 * Spawns a scene's content after loading finishes. Awake at once instantiates the inspector
 * prefabs under this object. Start waits until SceneManager.IsLoading is false and initializes
 * LightManager. It then reads the current SceneInfo and instantiates that scene's prefabs one per
 * frame under a new root object, followed by the battle layout when one is set and battles are
 * allowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Briralio
{
    public class SceneInit : MonoBehaviour
    {
        [Header("Awake Hack spawns")]
        [SerializeField]
        private GameObject[] prefabs;

        [Header("Disable to test w/o battles")]
        [SerializeField]
        private bool shouldSpawnBattles = true;

        private GameObject sceneInitGO;

        private SceneInfo info;

        private const string SCENE_INIT_GO_NAME = "- SCENE INIT -";

        public bool ShouldSpawnBattles
        {
            get
            {
                // Outside the editor this is always true; in the editor the inspector checkbox
                // decides.
                return (!Application.isEditor || (Application.isEditor && shouldSpawnBattles));
            }
        }

        private void Awake()
        {
            for (int i = 0; i < prefabs.Length; i++)
            {
                Instantiate(prefabs[i], transform);
            }
        }

        private IEnumerator Start()
        {
            while (SceneManager.IsLoading)
                yield return null;

            LightManager.Init();

            info = SceneManager.GetCurrentSceneInfo();
            // Without a SceneInfo nothing more is spawned, though LightManager.Init has already
            // run.
            if (!info)
            {
                yield break;
            }
            sceneInitGO = new GameObject(SCENE_INIT_GO_NAME);
            for (int i = 0; i < info.ScenePrefabs.Length; i++)
            {
                Instantiate(info.ScenePrefabs[i], sceneInitGO.transform);
                // Spawning one prefab per frame spreads the cost of instantiation over several
                // frames.
                yield return null;
            }
            if (ShouldSpawnBattles && info.BattleLayoutPrefab)
            {
                Instantiate(info.BattleLayoutPrefab, sceneInitGO.transform);
            }
            yield return null;
        }
    }
}
