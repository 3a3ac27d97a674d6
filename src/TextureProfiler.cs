/*
 * Lists every loaded texture with its runtime memory size, largest first, plus a material count
 * and a total. It draws that text over the whole screen in OnGUI. Profiling runs once after a
 * delay or repeatedly at an interval through coroutines, started from Start by the autoStart flags
 * or by calling Profile, ProfileWithDelay or ProfileWithRepeat. One instance is kept in a static
 * field, set by Awake or created on demand by GetInstance.
 */
using UnityEngine;
using System.Collections;

public class TextureProfiler : MonoBehaviour {
    public bool autoStart = false;
    public bool autoStartRepeat = false;
    public int autoStartDelay = 0;
    private static TextureProfiler instance = null;
    public Color textColor = Color.white;
    private string outputStr = "-";
    GUIStyle style = new GUIStyle();

    public static TextureProfiler GetInstance () {
        if(instance == null){
            instance =new GameObject("TextureProfiler").AddComponent<TextureProfiler>();
        }
        return instance;
    }

    void Awake () {
        // The first instance to wake keeps the static slot; later ones still run, but GetInstance
        // does not return them.
        if(instance == null ) instance = this;
    }

    void Start() {
        if(autoStart) ProfileWithDelay(autoStartDelay);
        if(autoStartRepeat) ProfileWithRepeat(autoStartDelay);
        style.normal.textColor  =textColor;
    }

    void OnGUI () {
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), outputStr, style);
    }

    public void Profile(){
        ProfileWithDelay(0);
    }

    public void ProfileWithDelay(float delay){
        StartCoroutine(Execute(delay));
    }

    private IEnumerator Execute(float delay){
        yield return new WaitForSeconds(delay);
        Process();
    }

    public void ProfileWithRepeat(float delay){
        StartCoroutine(ProfileWithRepeatCo(delay));
    }

    /// <summary>
    /// Profiles at once, then again after every delay, for as long as the coroutine keeps running
    /// on this component.
    /// </summary>
    private IEnumerator ProfileWithRepeatCo(float delay ){
        while(true){
            Process();
            yield return new WaitForSeconds(delay);
        }
    }

    private void Process() {
        string s = string.Empty;
        var textidArr = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
        var matidArr = Resources.FindObjectsOfTypeAll(typeof(Material)) as Material[];

        System.Array.Sort(textidArr, new TextureSorter());
        float  totalMem =0f;
        foreach(Texture tex in textidArr){
            // Converts bytes to megabytes: 4,194,304 bytes gives 4.00mb after the two divisions.
            float size =Profiler.GetRuntimeMemorySize(tex)/1024f / 1024f;
            s += "t:" + tex.name+ " ,s:" + size.ToString("F2") +"mb ,w:" + tex.width +" ,h:" +tex.height+ "\n";
            totalMem += size;
        }

        outputStr ="matList.COunt:" +matidArr.Length +"\nTotal:" +totalMem +"mb" +  "\n" +s;

    }
}

public class TextureSorter : IComparer{
    int IComparer.Compare(object o1 , object o2){
        // The arguments are swapped so that textures sort largest first.
        return Profiler.GetRuntimeMemorySize(o2 as Texture).CompareTo(Profiler.GetRuntimeMemorySize(o1 as Texture));
    }
}
