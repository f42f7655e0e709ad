using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour 
{
	//exit start
	private bool back_pressed;
	/// <summary>
	/// Time.time of the press that opened the current two-second exit window.
	/// </summary>
	private float back_pressed_time;

	string toastString;
	AndroidJavaObject currentActivity;

	public void MyShowToastMethod(string txt)
	{
		// Toasts appear only on Android; on other platforms the double press still quits but shows
		// no prompt.
		if (Application.platform == RuntimePlatform.Android) {
			showToastOnUiThread(txt);
		}
	}

	void showToastOnUiThread(string toastString) {
		// Create java class from Unity Player
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

		// Fetch currentActivity of android app
		currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// Set global variable accessible in Runnable
		this.toastString = toastString;

		// Dispatched a class implementing Runnable
		currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(showToast));
	}

	void showToast() {
		// Get Application context
		AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

		// Create java class for android toast
		AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");

		// Create CharSequence to pass the to make method
		AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", toastString);

		// Call Toast
		AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
		
		// Show android toast message
		toast.Call("show");
	}
	//exit end

					// Use this for initialization
	void Start () 
	{
		
	}
	
// Update is called once per frame
	void Update () 
	{
					        //android back pressed button
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // The first press arms the exit and shows a toast; a second press within two seconds
            // quits.
            if (!back_pressed)
            {
                back_pressed = true;
                back_pressed_time = Time.time;
                MyShowToastMethod("Press #back again, to exit.");
            }
            else if (Time.time - back_pressed_time < 2f)
            {
                Application.Quit();
            }
            else
            {
                // A press after the window has expired restarts the two-second window instead of
                // quitting.
                back_pressed_time = Time.time;
                MyShowToastMethod("Press #back again, to exit.");
            } 
        }
	}
}
