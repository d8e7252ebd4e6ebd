using UnityEngine;

namespace Briralio
{
	/// <summary>
	/// A singleton kept across scene loads. A copy arriving with a later scene finds the first one
	/// alive and destroys itself before its setup runs.
	/// </summary>
	public abstract class PersistentSingleton<T> : Singleton<T> where T : PersistentSingleton<T>
	{
		protected override void AwakeSetup()
		{
			base.AwakeSetup();
			DontDestroyOnLoad(gameObject);
		}
	}
}
