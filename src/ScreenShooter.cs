using UnityEngine;
using System.Collections;
using System.IO;
 
public class ScreenShooter : MonoBehaviour {

	//2550 x 3300 - pixels for 8.5 x 11 (300 dpi) - Standard size for letter
	public int resWidth = 2550;
	public int resHeight = 3300;	
	
	//Each time the name of file is different like 'screen_2550x3300_2014-02-17_16-30-23.png'
	public static string ScreenShotName(int width, int height) {
		// Saved under a screenshots folder in the data path; two shots within the same second get
		// the same name.
		return string.Format("{0}/screenshots/screen_{1}x{2}_{3}.png",
		                     Application.dataPath,
		                     width, height, 
		                     System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}
 
	private IEnumerator TakeScreen(){
		// Waits for the current frame to finish rendering before redirecting the camera.
		yield return new WaitForEndOfFrame(); //Waiting for rendering frame

		//Getting RenderTexture
		RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
		
		GetComponent<Camera>().targetTexture = rt; //Sending data to Camera
		Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false); //Making a screenShot
		
		GetComponent<Camera>().Render(); //Rendering scene
		// ReadPixels copies from the active RenderTexture, so this must be set before the read.
		RenderTexture.active = rt; //Activating 'RenderTexture'
		
		//Reading received data to createable texture
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		
		// Both are reset so the camera draws to the screen again before the texture is destroyed.
		GetComponent<Camera>().targetTexture = null; //Clearing data of the camera
		RenderTexture.active = null; //Clearing data of the 'RenderTexture'
		Destroy(rt);
		
		byte[] bytes = screenShot.EncodeToPNG(); //Converting our screenshot to Bytes
		Destroy(screenShot);
		string filename = ScreenShotName(resWidth, resHeight);
		File.WriteAllBytes(filename, bytes); //Framing our screenshot into '.png' format
		Debug.Log(string.Format("Took screenshot to: {0}", filename)); //Debugging
	}

	void Update () {
		//Screenshot (by pressing 'k' button)
		if(Input.GetKeyDown("k")){
			StartCoroutine(TakeScreen());
		}
	}
}
