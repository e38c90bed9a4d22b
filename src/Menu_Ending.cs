/*
 * Ending screen that spawns a crowd of randomly chosen character objects in four staggered rows,
 * makes each of them smile, and destroys them again when the screen closes. Its "End" button
 * returns to the common and world menus. loadFood separately builds a physics-driven food object
 * from a cut-object data entry under the split-object controller's root.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Menu_Ending : EX2D_GUIController
{

    const float pepYpos = 100f;
    const float pepZpos = 200f;
    const float pepScale = 0.6f;
    /// <summary>
    /// Only the first four entries are ever chosen by loadPeps.
    /// </summary>
    public List<GameObject> PepPrefab = new List<GameObject>();
    public float PepSizeX;
    /// <summary>
    /// Spawned objects owned by this screen; clearObjects destroys and empties them.
    /// </summary>
    public List<GameObject> Peps = new List<GameObject>();
    public GameObject FoodObjectPrefab;
    bool animationSet;

    public override void Open(string animationName)
    {
        loadPeps();
        // Cleared so the next OnUpdateSub call makes every spawned object smile once more.
        animationSet = false;
        base.Open(animationName);
    }

    protected override void PlayOpenAnimation(string animationName)
    {
        base.PlayOpenAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    protected override void PlayCloseAnimation(string animationName)
    {
        base.PlayCloseAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    public override void Close(string animationName)
    {
        clearObjects();
        base.Close(animationName);
    }

    protected override void OnUpdateSub()
    {
        base.OnUpdateSub();
        if (!animationSet)
        {
            foreach (GameObject pepObj in Peps)
            {
                pepObj.transform.GetComponent<Pep>().Smile();
            }
            animationSet = true;
        }

    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        switch (iButton.name)
        {
            case "End":
                {
                    GUIManager.GetMenu<Menu_Common>().Open("LeftIn");
                    GUIManager.GetMenu<Menu_World>().Open("LeftIn");
                    Close("LeftOut");
                    break;
                }
        }
    }
    public void loadPeps()
    {
        float startPostion = 0f;
        float startPostionY = 0f;

        // Left edge offset: -4 * S * 0.6 + S / 2 * 0.6 = -2.1 S for PepSizeX S; startPostionY gets
        // the same value.
        startPostion = (4 * PepSizeX) * -1 * pepScale + (PepSizeX / 2) * pepScale;
        startPostionY = (4 * PepSizeX) * -1 * pepScale + (PepSizeX / 2) * pepScale;
        
        System.Random random = new System.Random();
        // Creates 28 objects in rows of 4, 6, 8 and 10. Spacing is 1.2 S, and each row's index
        // offset centres it on x = 0: the first row spans -1.8 S to 1.8 S, the last (i 18 to 27,
        // offset 21) spans -5.4 S to 5.4 S.
        for (int i = 0; i <= 27; i++)
        {
            int randomNumber = random.Next(0, 4);
            GameObject prefab = PepPrefab[randomNumber];
            GameObject result = Instantiate(prefab) as GameObject;
            // Each row keeps the prefab's own position and adds offsets to it: rows two to four
            // are raised by 100, 200 and 300 in y and pushed back by 200, 400 and 600 in z.
            Vector3 pepPosition = result.transform.position;
            if (i <= 3)
            {
                pepPosition.x = startPostion + i * PepSizeX * 2 * pepScale + (PepSizeX / 2)*pepScale;
                result.transform.position = pepPosition;
            }
            else if (i > 3 && i <= 9)
            {
                pepPosition.x = startPostionY + (i - 5) * PepSizeX * 2 * pepScale + (PepSizeX / 2)*pepScale;
                pepPosition.y = pepPosition.y + pepYpos;
                pepPosition.z = pepPosition.z + pepZpos;
                result.transform.position = pepPosition;
            }
            else if (i > 9 && i <= 17)
            {
                pepPosition.x = startPostionY + (i - 12) * PepSizeX * 2 * pepScale + (PepSizeX / 2)*pepScale;
                pepPosition.y = pepPosition.y + pepZpos;
                pepPosition.z = pepPosition.z + (pepZpos * 2);
                result.transform.position = pepPosition;
            }
            else if (i > 17 && i <= 27)
            {
                pepPosition.x = startPostionY + (i - 21) * PepSizeX * 2 * pepScale + (PepSizeX / 2)*pepScale;
                pepPosition.y = pepPosition.y + pepZpos + 100f;
                pepPosition.z = pepPosition.z + (pepZpos * 3);
                result.transform.position = pepPosition;
            }
            
            result.transform.GetComponent<Pep>().Smile();
            Peps.Add(result);
        }
    }
    public void loadFood(int objectId)
    {
        var _camera = Camera.mainCamera;
        // The max of the two constants always yields 88.
        _camera.fieldOfView = Mathf.Max(60f, 88f);

        GameObject prefs = Resources.Load("CutObjects/" + DataSetList<CutObjectSet, CutObjects>.Get(objectId).ResourcePath) as GameObject;

        // This instance only supplies its mesh and material to a FoodObjectPrefab copy and is
        // destroyed afterwards.
        GameObject _go = Instantiate(prefs) as GameObject;

        GameObject result = Instantiate(FoodObjectPrefab, EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localPosition, Quaternion.identity) as GameObject;
        _go.GetComponent<MeshFilter>().mesh.Optimize();
        result.GetComponent<MeshFilter>().mesh = _go.GetComponent<MeshFilter>().mesh;
        result.GetComponent<MeshCollider>().convex = false;
        result.GetComponent<MeshCollider>().smoothSphereCollisions = true;
        result.GetComponent<MeshCollider>().mesh = _go.GetComponent<MeshFilter>().mesh;
        result.renderer.material = _go.renderer.material;
        Destroy(_go);


        // The root's rotation is reset before the food is attached, and the root is then lifted to
        // y = 1000 with the food, which has gravity enabled.
        EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localRotation = Quaternion.Euler(0, 0, 0);
        result.transform.parent = EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform;
        result.transform.localScale = new Vector3(300f, 300f, 300f);
        result.transform.rigidbody.isKinematic = false;
        result.transform.rigidbody.useGravity = true;
        result.GetComponent<SplitObject>().IsFirst = true;
        EL_Singleton<SplitObjectController>.GetInstance().rootObjects.transform.localPosition = new Vector3(0f, 1000f, 0f);
    }

    public void clearObjects()
    {
        foreach (var obj in Peps)
        {
            Destroy(obj);
        }
        Peps.Clear();
    }
}
