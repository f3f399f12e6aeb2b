using Common;
using Core;
using Model;
using UnityEngine;

namespace Mono
{
    /// <summary>
    /// The start object of the scene: registers the game's assembly, adds the root components and
    /// opens the main menu; it pumps the entities' Update and LateUpdate every frame.
    /// </summary>
    public class Init : MonoBehaviour
    {
        private async void Start()
        {
            EventSystem.Instance.Add(typeof(Init).Assembly);
            Entity root = Game.Instance.root;
            root.AddComponent<TimerComponent>();
            root.AddComponent<CoroutineLockComponent>();
            root.AddComponent<ResourcesComponent>();
            root.AddComponent<GObjectPool>();
            root.AddComponent<ObjectPool>();
            root.AddComponent<ConfigComponent>();
            root.AddComponent<BagComponent>();
            root.AddComponent<TaskComponent>();
            root.AddComponent<UIManager>();
            root.AddComponent<AudioComponent>();
            root.AddComponent<ParticleComponent, GameObject>(Define.effect.gameObject);
            root.AddComponent<CameraComponent>();
            root.AddComponent<ATSDKComponent>();
            root.AddComponent<Test1Component>();
            root.AddComponent<GamePlayComponent>();
            await UIManager.Instance.LoadingAndOpen<MainUIComponent>();
        }

        private void Update()
        {
            EventSystem.Instance.Update();
        }

        private void LateUpdate()
        {
            EventSystem.Instance.LateUpdate();
        }
    }
}
