/*
 * Moves SliderObject down from TopPositionY by a clamped share of the top-to-bottom distance. For
 * example, top 100, bottom -100 and rate 0.25 give y 50.
 */
using UnityEngine;

public class VerticalSlider : MonoBehaviour {

	public GameObject SliderObject;

	public float TopPositionY;
	public float BottomPositionY;

	float height;

	void Start(){
		height = Mathf.Abs(TopPositionY - BottomPositionY);
	}

	public void SetSliderPosition(float rate) {
		float limitedRate = Mathf.Clamp(rate,0,1);
		Vector3 v3 = SliderObject.transform.localPosition;

		float needy = height * limitedRate;
		v3.y = TopPositionY - needy;

		SliderObject.transform.localPosition = v3;
	}

	
}
