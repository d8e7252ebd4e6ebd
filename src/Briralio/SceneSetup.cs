/*
 * Bootstraps global systems and spawns shared objects. Awake makes sure an InControl manager
 * exists, initializes the managers in a fixed order and creates the console if it is not yet
 * initialized. Start waits until loading ends, then instantiates the parentless prefabs and after
 * them the parented ones, one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;

namespace Briralio
{
    public class SceneSetup : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] prefabs;
        [SerializeField]
        private Transform targetParent;

        [Space, SerializeField]
        private GameObject[] parentlessPrefabs;

        [Space, SerializeField]
        private Console consolePrefab;
        [Space, SerializeField]
        private InControlSetup inControlSetup;

        private void Awake()
        {
            // The InControl manager is set up before InputManager.Init and the other managers;
            // keep this order when adding calls.
            InitInControl();
            GameManager.Init();
            EventManager.Init();
            InputManager.Init();
            EntityManager.Init();
            BattleManager.Init();
            ShaderManager.Init();
            if (!Console.IsInited)
            {
                Instantiate(consolePrefab);
            }
        }

        private IEnumerator Start()
        {
            while (SceneManager.IsLoading)
            {
                yield return null;
            }
            for (int i = 0; i < parentlessPrefabs.Length; i++)
            {
                Instantiate(parentlessPrefabs[i]);
                yield return null;
            }
            for (int i = 0; i < prefabs.Length; i++)
            {
                Instantiate(prefabs[i], targetParent);
                yield return null;
            }
        }

        private void InitInControl()
        {
            if (FindObjectOfType<InControlManager>() == null)
            {
                // The FindObjectOfType check stops a second manager being made on later scene
                // loads, and DontDestroyOnLoad keeps this one alive across them.
                GameObject inControl = new GameObject("InControl Manager", typeof(InControlManager));
                DontDestroyOnLoad(inControl);
            }
            InControlManager.Instance.nativeInputPreventSleep = true;
        }
    }
}
