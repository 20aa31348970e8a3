/*
 * Base Unity popup: Awake caches its GameObject, RectTransform and Animator, then Start hides it
 * with zero scale and deactivates it. Show and Hide fire animator triggers; Hide also clears
 * PopupManager's showing flag, and DeactivateGameObject asks the manager to clear this popup
 * before disabling it.
 */
using UnityEngine;

public class PopupTemplate : MonoBehaviour
{
    protected GameObject myGameObject;
    protected RectTransform myRectTransform;
    protected Animator myAnimator;
    protected PopupData popupData;

    public GameObject MyGameObject
    {
        get
        {
            return myGameObject;
        }
    }

    public RectTransform MyRectTransform
    {
        get
        {
            return myRectTransform;
        }
    }

    public Animator MyAnimator
    {
        get
        {
            return myAnimator;
        }
    }

    /// <summary>
    /// Runs before Start, so Init and the public getters see filled references.
    /// </summary>
    protected void Awake()
    {
        myGameObject = gameObject;
        myRectTransform = GetComponent<RectTransform>();
        myAnimator = GetComponent<Animator>();
    }

    protected void Start()
    {
        Init();
    }

    protected void Init()
    {
        myRectTransform.localScale = Vector3.zero;
        myGameObject.SetActive(false);
    }

    public virtual void Show()
    {
        myAnimator.SetTrigger("FadeIn");
        // Show also resets IsDailyBonus to false each time it runs.
        myAnimator.SetBool("IsDailyBonus", false);
    }

    public virtual void Hide()
    {
        myAnimator.SetTrigger("FadeOut");
        Singleton<PopupManager>.Instance.IsShowingPopUp = false;
    }

    public void SetData(PopupData _data)
    {
        popupData = _data;
    }

    public void DeactivateGameObject()
    {
        Singleton<PopupManager>.Instance.TryClearActualPopup(this);
        myGameObject.SetActive(false);
    }

}
