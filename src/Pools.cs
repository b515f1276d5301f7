/*
 * Holds the scene's GameObjectPools and serves them through static properties that read the last
 * instance to run Awake. RecycleAll recycles every pool in one call; GameController uses it before
 * unloading scenes on restart. Each accessor needs Awake to have run and its field assigned.
 */
using CydaLin;


namespace Z
{
	public class Pools : ScriptableComponent
	{
		[UnityEngine.SerializeField] GameObjectPool _cubyDestroy;			//cuby
		[UnityEngine.SerializeField] GameObjectPool _cubyExplosion;			//cuby
		[UnityEngine.SerializeField] GameObjectPool _sentryExplosion;		//sentry
		//----------tower----------
		[UnityEngine.SerializeField] GameObjectPool _ditchTouch;			//cuby
		//----------weapon----------
		[UnityEngine.SerializeField] GameObjectPool _throwCubyProxy;		//cuby

		/// <summary>
		/// Set in Awake; all the static members read through it.
		/// </summary>
		static Pools _instance;

		void Awake()
		{
			_instance = this;
		}

		static public GameObjectPool cubyDestroy
		{
			get
			{
				return _instance._cubyDestroy;
			}
		}

		static public GameObjectPool cubyExplosion
		{
			get
			{
				return _instance._cubyExplosion;
			}
		}

		static public GameObjectPool sentryExplosion
		{
			get
			{
				return _instance._sentryExplosion;
			}
		}

		//----------tower----------
		static public GameObjectPool ditchTouch
		{
			get
			{
				return _instance._ditchTouch;
			}
		}
		//----------weapon----------
		static public GameObjectPool throwCubyProxy
		{
			get
			{
				return _instance._throwCubyProxy;
			}
		}

		/// <summary>
		/// Covers each of the five pools, so a new pool field needs a line here as well.
		/// </summary>
		static public void RecycleAll()
		{
			_instance._cubyDestroy.RecycleAll();
			_instance._cubyExplosion.RecycleAll();
			_instance._sentryExplosion.RecycleAll();

			_instance._ditchTouch.RecycleAll();

			_instance._throwCubyProxy.RecycleAll();
		}
	}
}
