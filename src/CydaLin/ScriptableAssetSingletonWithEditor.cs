/*
 * A settings asset with one shared instance: the asset named after the type under Resources, or a
 * fresh instance with the field defaults when there is none. The first read of instance decides,
 * and the result is kept.
 */
using UnityEngine;

namespace CydaLin
{
	public class ScriptableAssetSingletonWithEditor<T> : ScriptableObject where T : ScriptableAssetSingletonWithEditor<T>
	{
		static T _instance;

		public static T instance
		{
			get
			{
				if (!_instance)
				{
					_instance = Resources.Load<T>(typeof(T).Name);
					if (!_instance)
						_instance = CreateInstance<T>();
				}
				return _instance;
			}
		}
	}
}
