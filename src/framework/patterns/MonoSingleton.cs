/*
 * Gives each MonoBehaviour type T one reachable instance. Every Instance read searches the scene,
 * and creates a persistent "@TypeName" object holding T when none exists.
 */
using UnityEngine;

namespace OBRANOR.Mobile.Framework
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T _instance;

		public static T Instance
		{
			get
			{
				MonoSingleton<T>._instance = FindObjectOfType(typeof(T)) as T;
				if (MonoSingleton<T>._instance == null)
				{
					MonoSingleton<T>._instance = new GameObject(string.Format("@{0}", typeof(T).ToString()), new[] { typeof(T) }).GetComponent<T>();
					Object.DontDestroyOnLoad(MonoSingleton<T>._instance);
				}
				return MonoSingleton<T>._instance;
			}
		}
	}
}
