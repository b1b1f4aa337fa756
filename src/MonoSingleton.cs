using UnityEngine;

/// <summary>
/// Base of a component with one live instance, reached through MonoSingleton&lt;T&gt;.instance. The
/// instance is set in Awake; before that (or if a subclass's own Awake hides this one) it is looked
/// up among the live objects.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance = null;

	public static T instance
	{
		get
		{
			if( _instance == null )
				_instance = (T)FindObjectOfType( typeof( T ) );
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		_instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
	}
}
