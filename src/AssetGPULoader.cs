/*
 * Renders a given object once with a dedicated camera into a small off-screen texture, so the
 * object is drawn ahead of time. Awake must run first and activeCamera must be assigned.
 */
using UnityEngine;

public class AssetGPULoader : MonoBehaviour {
 
    public Camera activeCamera;
    private RenderTexture _rt;
 
    /// <summary>
    /// A 32×32 target with a 24-bit depth buffer keeps the render cheap.
    /// </summary>
    void Awake(){
        _rt = new RenderTexture(32, 32, 24);
        _rt.Create();
        activeCamera.targetTexture = _rt;
    }
 
    void OnDestroy(){
        _rt.Release();
    }
 
	// Use this for initialization
	void Start () {
	 
	}
     
    public void PreLoadObject(GameObject obj)
    {
        SnapshotObject(obj);
    }
          
    /// The core functionality of this algo
    private void SnapshotObject(GameObject obj){
        // Puts the camera half a unit above the object, aims it at the object, renders one frame
        // into the texture, then clears the camera's target texture and the active render texture.
        Vector3 pos = obj.transform.position;
        pos += new Vector3(0, .5f, 0);
        activeCamera.transform.position = pos;
        activeCamera.transform.LookAt(obj.transform.position);
        activeCamera.targetTexture = _rt;
        activeCamera.Render();
        RenderTexture.active = _rt;
        activeCamera.targetTexture = null;
        RenderTexture.active = null;
    }
}
