/*
 * Parents this message box under the game's UI parent in the scene named "Game", or under the
 * object named "UI" in any other scene. It destroys itself when Escape is held or when
 * CloseMessageBox is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MessageBoxGO : MonoBehaviour
{
    public TextMeshProUGUI message_Text;

    private void Awake()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            gameObject.transform.SetParent(UIManager.instance.UI_parent);
        }
        else
        {
            gameObject.transform.SetParent(GameObject.Find("UI").transform);
        }
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, 0.5f);
    }

    public void Update()
    {
        // GetKey stays true on every frame the key is held, so the box goes away on the first
        // frame Escape is down.
        if (Input.GetKey(KeyCode.Escape))
        {
            Destroy(gameObject);
        }
    }

    public void CloseMessageBox()
    {
        Destroy(this.gameObject);
    }
}
