/*
 * Renders a series of prefabs, loaded by resource path from the CutObjectSet list, into PNG
 * snapshots taken from several rotations. At most once per second, LateUpdate photographs and
 * destroys the current prefab, then loads the next one under Locator; resources that are missing
 * are skipped. Index walks the data set, and the application quits once it passes MAX_INDEX.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class CameraCaptureOffset{
	public string Name ;	
	public float PreviewScale = 1.0f ;
	public Vector3 PreviewOffset = Vector3.zero ;
}

public class CameraCapture : MonoBehaviour {
	public GameObject Locator ;
	public GameObject aPrize ;
	float mTime  ;
	
	public int resWidth = 256; 
	public int resHeight = 256;
	public int Index = 1 ;
	public int MAX_INDEX = 200 ;
	public int RotateDelta = 30 ;
	
	public List<CameraCaptureOffset> CameraCaptureOffsetList = new List<CameraCaptureOffset>();
	public string currentCapturedName= string.Empty;
	// Use this for initialization
	void Awake () {
		// Names the offset entries by their 1-based position, overwriting any names set in the
		// inspector.
		int aIndex = 1;
		foreach(CameraCaptureOffset aOffset in CameraCaptureOffsetList){
			aOffset.Name = aIndex.ToString();
			aIndex++;
		}
	}
	void Start () {
		QualitySettings.antiAliasing = 8 ;
		Camera.mainCamera.transparencySortMode = TransparencySortMode.Orthographic;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(Index > MAX_INDEX+1)
			return ;
		
		if(Time.time - mTime > 1.0f){
			
			if(aPrize != null){
				Debug.Log("Capturing: "+currentCapturedName);
				
				// With RotateDelta 30 this takes 12 shots, suffixed _0 through _330; each rotation
				// turns the Locator further before its shot.
				for(int i = 0 ; i <360/RotateDelta; i++){
					Locator.transform.Rotate(new Vector3(RotateDelta,0,0));
					CaptureImage(currentCapturedName+"_"+ RotateDelta * i);
				}
				Destroy(aPrize);
				
				if(Index  > MAX_INDEX){
					Application.Quit();
				}			
			}
			

			mTime = Time.time ;	
			// Get also moves the shared data set cursor to Index.
			currentCapturedName = DataSetList<CutObjectSet , CutObjects>.Get(Index).ResourcePath; 

			// mTime is already reset, so a missing resource delays the next attempt by another
			// second.
			if(Resources.Load("CutObjects/"+ currentCapturedName) == null){
				Index++ ;
				return ;
			}
			aPrize = (GameObject)Instantiate(Resources.Load("CutObjects/"+ currentCapturedName), Vector3.zero, Quaternion.identity);


			aPrize.transform.parent = Locator.transform ;
			aPrize.transform.localPosition = Vector3.zero ;
			aPrize.transform.localScale = 300.0f * Vector3.one ;
			Index++ ;
		}
	}
	
	public void CaptureImage(string filename){
		RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
		camera.targetTexture = rt;
		
		Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.ARGB32, false);
		camera.Render();
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		camera.targetTexture = null;
		RenderTexture.active = null; // added to avoid errors
		Destroy(rt);
		
		byte[] bytes = screenShot.EncodeToPNG();
		Destroy(screenShot);
		
		// File.WriteAllBytes throws if the Assets/Captured folder does not exist.
		File.WriteAllBytes("Assets/Captured/"+filename+".png", bytes);
	}
}
