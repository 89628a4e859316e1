/*
 * A MonoBehaviour whose Start method is empty, so attaching it adds no startup work.
 */
using UnityEngine;
using cn.sharesdk.unity3d;

namespace cn.sharesdk.unity3d.sdkporter
{
    public class ManagePlatforms : MonoBehaviour
    {

        void Start()
        {
      
    
        }
    }
}
