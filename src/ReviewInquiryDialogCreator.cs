/*
 * Loads the ReviewInquiryDialog prefab from Resources, sets its root active, and returns the
 * loaded prefab for the caller to Instantiate.
 */
using UnityEngine;

public class ReviewInquiryDialogCreator
{
    public static GameObject CreateDialog()
    {
        GameObject reviewInquiryDialog= (GameObject)Resources.Load("Prefabs/HomeScene/ReviewInquiryDialog");
        ReviewInquiryDialog script = reviewInquiryDialog.GetComponent<ReviewInquiryDialog>();
        script.gameObject.SetActive(true);

        return reviewInquiryDialog;
    }
}
