/*
 * Gives each MonoBehaviour type one shared instance. The first object to wake runs Initialize,
 * survives scene loads and becomes that instance, while any later object destroys its own
 * GameObject.
 */
using UnityEngine;

public abstract class EL_Singleton<T> : MonoBehaviour where T : EL_Singleton<T>
{
	private static T sInstance;


	static EL_Singleton()
	{
	}


	public static T GetInstance()
	{
		// Returns null until the first Awake has finished.
		return sInstance;
	}


	void Awake()
	{
		// 既に自身のインスタンスがあれば、自分を消す。
		if ((sInstance != null) && (sInstance != (T)this)) {
			Destroy(this.gameObject);
			return;
		}

		// 初期化。
		this.Initialize();

		DontDestroyOnLoad(this.gameObject);
		// This is set only after Initialize, so GetInstance called from inside Initialize still
		// returns null.
		sInstance = (T)this;
	}


	/// <summary>
	/// 初期化。
	/// </summary>
	protected abstract void Initialize();
}
