/*
 * Runs when the component is reset in the editor. It creates AAA.txt, catches a thrown exception,
 * prints the persistent data path, then walks the hierarchy and snaps near-1 local scales to
 * exactly one.
 */
using System;
using System.IO;
using UnityEngine;
using CydaLin;

public class ValidateScale : MonoBehaviour
{
    static Action<Transform> m;

    void Reset()
    {
    	using (FileStream stream = new FileStream("AAA.txt", FileMode.Create, FileAccess.Write, FileShare.None, 16))
    	{
    		try
    		{
    			throw new Exception();
    		}
    		catch
    		{
    			print("Catched");
    		}
    	}
    	
    	print(Application.persistentDataPath);
        transform.TraverseHierarchy((Transform t)=>{
            // All three axes must be within 0.001 of 1. (0.9995, 1, 1.0008) becomes (1, 1, 1), but
            // (0.998, 1, 1) stays unchanged.
            if(Mathf.Abs(t.localScale.x - 1f) < 0.001f)
            {
                if(Mathf.Abs(t.localScale.y - 1f) < 0.001f)
                {
                    if(Mathf.Abs(t.localScale.z - 1f) < 0.001f)
                    {
                        t.localScale = Vector3.one;
                    }
                }
            }
        });
    }
}
