/*
 * Lays out a ring of bar pieces inside groupProgressBar and lights some of them to show a level.
 * Start must run first: it measures the radius, creates the ten pieces in order and stores them in
 * listProgressBar, which setProgress then reads by position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CircleProgressBar : MonoBehaviour {

    public Text progressLabel;

    public GameObject barPrefab;

    private float defaultRadius = 196;

    private float radius;

    private List<GameObject> listProgressBar = new List<GameObject>();

    private int numberBar = 10;

    public GameObject groupProgressBar;

	// Use this for initialization
	void Start () {
        // The radius is half the group's width, so a group 392 wide gives 196 and a piece scale of
        // 1.
        radius = groupProgressBar.GetComponent<RectTransform>().rect.width / 2;
        for (int i=0; i< numberBar; i++)
        {
            // Each piece sits at the centre of its tenth of the circle, and pieces run clockwise
            // from the top: i=0 gives 72°, i=9 gives -252°.
            float angle = 90 - (360 * (i + 0.5f)/ (float)numberBar);
            addBarPiece(angle);
        }
    }

    void addBarPiece(float angle)
    {

        GameObject bar = Instantiate(barPrefab, groupProgressBar.transform);
        Transform barTransform = bar.transform;

        Vector3 localPosition = barTransform.localPosition;

        float scale = radius / defaultRadius;

        barTransform.localScale = new Vector3(scale, scale);

        barTransform.localPosition = new Vector3(radius * Mathf.Cos (angle*Mathf.Deg2Rad), 
                                                 radius * Mathf.Sin(angle * Mathf.Deg2Rad), 
                                                 0);

        barTransform.eulerAngles = new Vector3(barTransform.eulerAngles.x, barTransform.eulerAngles.y, angle - 90);

        listProgressBar.Add(bar);
       
    }



	// Update is called once per frame
	void Update () {
	
	}

    public void setProgress(int level)
    {
        if (level < 0)
            level = 0;
        if (level > numberBar)
            level = numberBar;

        progressLabel.GetComponent<Text>().text = level.ToString();

        for (int i = 0; i < numberBar; i++)
        {
            GameObject bar = listProgressBar[i];
            bool isOn = true;
            // Pieces with an index below level are lit, so level 3 lights 0, 1 and 2, and level 0
            // lights none.
            if (i > level-1)
                isOn = false;
            bar.GetComponent<ProgressBarPiece>().setActiveState(isOn);
        }

    }
}
