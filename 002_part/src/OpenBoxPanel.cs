/*
 * Runs a box-opening panel through the panel's own Animator and a single box object. Show clears
 * the container, adds the prefab whose resource path is the box ID, and plays the panel's open
 * animation. PrepairToOpenBox and OpenBox then play animations on that box, and the stored
 * callback runs 0.7 seconds after OpenBox. Show must run first, because box and the callback are
 * set only there.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;

public class OpenBoxPanel : Singleton<OpenBoxPanel> {
    Animator animator;

    ObscuredString boxID;
    GameObject box;
    System.Action onOpenComplete;

    [System.Serializable]
    public class AssignObjects
    {
        public GameObject boxContainer;
        public Text boxName;
    }
    public AssignObjects assignObjects = new AssignObjects();

	// Use this for initialization
	void Awake () {
        animator = GetComponent<Animator>();
	}

    void Start()
    {

    }

    public void Show(string boxID, string boxName, System.Action onComplete = null)
    {
        Debug.Log("set");
        this.boxID = boxID;
        this.onOpenComplete = onComplete;

        assignObjects.boxName.text = boxName;
        assignObjects.boxContainer.ClearAllChilds();
        box = assignObjects.boxContainer.AddChild(Resources.Load<GameObject>(boxID));
        animator.Play("OpenBoxPanel");
    }

    public void Close()
    {
        animator.Play("CloseOpenBoxPanel");
    }

    public void PrepairToOpenBox()
    {
        Debug.Log("PrepairToOpenBox");
        box.GetComponent<Animator>().Play("PrepairToOpenBox");
    }

    public void OpenBox()
    {
        Debug.Log("OpenBox");
        box.GetComponent<Animator>().Play("OpenBox");
        // Invoke finds OpenComplete by its name, so renaming that method quietly stops the
        // callback.
        Invoke("OpenComplete", 0.7f);
    }

    void OpenComplete()
    {
        Debug.Log("OpenComplete");
        if (onOpenComplete != null) 
            onOpenComplete();
    }
}
