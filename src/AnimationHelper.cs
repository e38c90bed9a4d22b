using UnityEngine;

public class AnimationHelper : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void openUI()
	{
		GUIManager.GetMenu<Menu_Face>().Open("DefaultOpen");
		// When GetTutorialStatus is false, the tutorial resumes at its stored step and input stays
		// as the tutorial sets it; otherwise player input is enabled.
		if(!EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus())
		{
			EL_Singleton<TutorialController>.GetInstance().setObjects(EL_Singleton<TutorialController>.GetInstance().tutorialStep);
		}
		else
		{
			EL_Singleton<InputController>.GetInstance().Enable();
		}
	}

	public void rotateFood()
	{
		// The characters wait while the food turns.
		foreach(GameObject pep in GameRules.sInstance.Peps)
			pep.GetComponent<Pep>().Wait();
		
		// Multiplying the yaw on the left turns the root about its parent's up axis, adding to the
		// current rotation on each call.
		EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation = Quaternion.Euler(0, 3f, 0f) * EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation;
	}
}
