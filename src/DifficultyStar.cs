using UnityEngine;

public class DifficultyStar : MonoBehaviour {

    private int _starCount;
    public GameObject[] Stars;

    public int StartCount
    {
        set
        {
            int length = Stars.Length;
            // Clamped to [0, Stars.Length], and the first _starCount stars are shown. A value of 7
            // with 5 stars shows all 5.
            _starCount = Mathf.Max(Mathf.Min(value, length), 0);

            for (int i = 0; i < length; i++)
                Stars[i].SetActive(i < _starCount);

        }
    } 

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
