/*
 * Marker that floats one unit above the scene object whose id is set before Start and faces the
 * same way as the main camera. It shows two text lines, up to five health pips and a scaled mask
 * ring.
 */
using UnityEngine;

public class HeadInfo : UIBase
{
    public int id;


    internal SceneObject owner;


    void Start () {
        owner = LorvaLor.GetInstence().GetObjectID(id);
    }

    public void SetHeadInfo(string namestr, string info) {
        SetInfo1(namestr);
        SetInfo2(info);
    }

    public void SetInfo1(string str) {
        SetMeshText("txt_name", str);
    }

    public void SetInfo2(string str) {
        SetMeshText("txt_info",str);
    }

    public void SetLive(int curr) {
        // A value of 1 hides every pip. Otherwise pips 1 to curr are shown and, for up to five,
        // centred on x 0: for curr 3 they sit at -0.5, 0 and 0.5. Above five, all five are shown
        // and stay where they were.
        if (curr==1) {
            SetActive("hp_1", false);
            SetActive("hp_2", false);
            SetActive("hp_3", false);
            SetActive("hp_4", false);
            SetActive("hp_5", false);
        } else {
            SetActive("hp_1", curr > 0);
            SetActive("hp_2", curr > 1);
            SetActive("hp_3", curr > 2);
            SetActive("hp_4", curr > 3);
            SetActive("hp_5", curr > 4);

            if (curr > 5)
                return;

            for (int i = 1; i < 6; i++) {
                if (i <= curr) {
                    GameObject goo = GetGameObject("hp_" + i);
                    goo.transform.localPosition = new Vector3(0 + (i - 1) * 0.5f - (curr - 1) * 0.25f,
                        0.62f, 0.13f);
                }
            }

        }
    }

    // Update is called once per frame
    void Update ()
    {
        //血条跟随对象移动
        if (owner != null)
        {
            transform.position = owner.transform.position + Vector3.up;

            if (Camera.main!=null ) {
                transform.forward = Camera.main.transform.forward;
            }

        }
    }

    internal void ShowMask(float r)
    {
        SetActive("mask_item",true);
        SetActive("mask_item_fill", true);
        // Example: r 2 scales the mask to 0.4 and its fill to 0.48.
        SetScale("mask_item", 0.2f*r, 0.2f * r, 1);
        SetScale("mask_item_fill", 0.24f * r, 0.24f * r, 1);
    }

    internal void HideMask()
    {
        SetActive("mask_item", false);
        SetActive("mask_item_fill", false);
    }
}
