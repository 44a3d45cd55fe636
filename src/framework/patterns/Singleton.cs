/*
 * Lazily creates one T per generic type on first Instance read, which needs a parameterless
 * constructor.
 */
namespace OBRANOR.Mobile.Framework
{
	public class Singleton<T> where T : class
	{
		protected static T _instance;

		public static T Instance
		{
			get
			{
				if (Singleton<T>._instance == null)
				{
					Singleton<T>._instance = System.Activator.CreateInstance<T>();
				}
				return Singleton<T>._instance;
			}
		}
	}
}
