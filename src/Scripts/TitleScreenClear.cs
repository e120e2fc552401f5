/*
 * A left click while the title is shown starts the next level, the first one after the title, and
 * hides the title.
 */
using UnityEngine;

public class TitleScreenClear : MonoBehaviour
{
    [SerializeField] private Levels levels;
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            levels.ProgressLevel();
            gameObject.SetActive(false);
        }
    }
}
