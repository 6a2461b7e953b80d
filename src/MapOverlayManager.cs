/*
 * Shows a user-chosen image as a sprite overlay in the map editor, as a tracing reference. Keys
 * from PlayerSettings toggle, scale, move and fade it every frame, except while a UI input field
 * has focus. Each change is written into the current Map's overlay fields, and Start reloads the
 * image with those saved values when a map already has an overlay path. Images come from a
 * SimpleFileBrowser dialog and are read from disk with UnityWebRequestTexture inside
 * CR_LoadOverlay.
 */
using System.Collections;
using System.IO;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class MapOverlayManager : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    /// <summary>
    /// Holds the chosen file paths; only the first element is ever used.
    /// </summary>
    public string[] filePath;
    private bool _inputFieldSelected;

    private void Start()
    {
        // A saved overlay path triggers an automatic reload that restores position, scale and
        // opacity.
        if (GameData.GetInstance().map.OverlayPath != null)
        {
            filePath = new string[1];
            filePath[0] = GameData.GetInstance().map.OverlayPath;
            StartCoroutine(CR_LoadOverlay(true));
        }
    }

    private void Update()
    {
        // Keys are ignored while a legacy or TextMeshPro input field is focused, so typing a name
        // does not move or fade the overlay.
        _inputFieldSelected = EventSystem.current.currentSelectedGameObject != null && (EventSystem.current.currentSelectedGameObject.TryGetComponent<InputField>(out _) || EventSystem.current.currentSelectedGameObject.TryGetComponent<TMP_InputField>(out _));
        if (_inputFieldSelected)
        {
            return;
        }

        if (Input.GetKeyDown(PlayerSettings.GetInstance().ToggleOverlay))
        {
            spriteRenderer.enabled = !spriteRenderer.enabled;
        }

        // Held keys scale every frame without time scaling: with Shift the scale grows 5% per
        // frame, without it 0.01%. Up wins over down because they share an else-if. Only x is
        // stored, and z is left unchanged.
        if (Input.GetKey(PlayerSettings.GetInstance().ScaleOverlayUp))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * 1.05f, gameObject.transform.localScale.y * 1.05f, gameObject.transform.localScale.z);
            }
            else
            {
                gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * 1.0001f, gameObject.transform.localScale.y * 1.0001f, gameObject.transform.localScale.z);
            }

            GameData.GetInstance().map.OverlayScale = gameObject.transform.localScale.x;
        }
        else if (Input.GetKey(PlayerSettings.GetInstance().ScaleOverlayDown))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * 0.95f, gameObject.transform.localScale.y * 0.95f, gameObject.transform.localScale.z);
            }
            else
            {
                gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x * 0.9999f, gameObject.transform.localScale.y * 0.9999f, gameObject.transform.localScale.z);
            }

            GameData.GetInstance().map.OverlayScale = gameObject.transform.localScale.x;
        }

        // The four move keys are checked separately, so holding opposite keys cancels out and
        // diagonals combine. Each step is 2.5 units per frame with Shift and 0.1 without.
        if (Input.GetKey(PlayerSettings.GetInstance().MoveOverlayUp))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 2.5f, gameObject.transform.position.z);
            }
            else
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y + 0.1f, gameObject.transform.position.z);
            }

            // Both coordinates are saved after any move so the map always holds the last full
            // position.
            GameData.GetInstance().map.OverlayPosX = gameObject.transform.position.x;
            GameData.GetInstance().map.OverlayPosY = gameObject.transform.position.y;
        }
        if (Input.GetKey(PlayerSettings.GetInstance().MoveOverlayDown))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y - 2.5f, gameObject.transform.position.z);
            }
            else
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y - 0.1f, gameObject.transform.position.z);
            }

            GameData.GetInstance().map.OverlayPosX = gameObject.transform.position.x;
            GameData.GetInstance().map.OverlayPosY = gameObject.transform.position.y;
        }

        if (Input.GetKey(PlayerSettings.GetInstance().MoveOverlayLeft))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x - 2.5f, gameObject.transform.position.y, gameObject.transform.position.z);
            }
            else
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x - 0.1f, gameObject.transform.position.y, gameObject.transform.position.z);
            }

            GameData.GetInstance().map.OverlayPosX = gameObject.transform.position.x;
            GameData.GetInstance().map.OverlayPosY = gameObject.transform.position.y;
        }

        if (Input.GetKey(PlayerSettings.GetInstance().MoveOverlayRight))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x + 2.5f, gameObject.transform.position.y, gameObject.transform.position.z);
            }
            else
            {
                gameObject.transform.position = new Vector3(gameObject.transform.position.x + 0.1f, gameObject.transform.position.y, gameObject.transform.position.z);
            }

            GameData.GetInstance().map.OverlayPosX = gameObject.transform.position.x;
            GameData.GetInstance().map.OverlayPosY = gameObject.transform.position.y;
        }

        // Opacity changes by 0.1 per key press rather than while held. A press is ignored once
        // alpha is already at 1 or 0, and the tint is reset to white.
        if (Input.GetKeyDown(PlayerSettings.GetInstance().IncreaseOverlayOpacity) && spriteRenderer.color.a < 1)
        {
            spriteRenderer.color = new Color(1, 1, 1, spriteRenderer.color.a + 0.1f);
            GameData.GetInstance().map.OverlayOpacity = spriteRenderer.color.a;
        }
        else if (Input.GetKeyDown(PlayerSettings.GetInstance().DecreaseOverlayOpacity) && spriteRenderer.color.a > 0)
        {
            spriteRenderer.color = new Color(1, 1, 1, spriteRenderer.color.a - 0.1f);
            GameData.GetInstance().map.OverlayOpacity = spriteRenderer.color.a;
        }
    }

    public void OpenFileManager()
    {
        filePath = null;
        // Only image files are offered; the dialog opens in the MODS folder under persistent data
        // and allows picking a single file.
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".jpg", ".png", ".jpeg"));
        FileBrowser.SetDefaultFilter(".jpg");
        FileBrowser.ShowLoadDialog(Success, Cancel, FileBrowser.PickMode.Files, false, Application.persistentDataPath + "/MODS/", null, "Load", "Select");
    }

    private void Success(string[] values)
    {
        filePath = values;
        // Loading starts only when a first path exists; an empty selection leaves the overlay as
        // it is.
        if (values != null && values[0] != null)
        {
            StartCoroutine(CR_LoadOverlay(false));
        }
    }

    private void Cancel() { }

    private IEnumerator CR_LoadOverlay(bool isAutoLoad)
    {
        SoundManager.instance.UI_Source.PlayOneShot(StaticClass.GetUISound("Click"));
        if (isAutoLoad)
        {
            // Copies the path into the map when it is missing there.
            if (GameData.GetInstance().map.OverlayPath == null && filePath != null && filePath[0] != null)
            {
                GameData.GetInstance().map.OverlayPath = filePath[0];
            }

            // Overlays from a mod's Overlays folder are relinked to that mod's current install
            // location. Any active mod whose name occurs in the saved path is searched for a file
            // whose name occurs in the path, and the last match replaces both the stored path and
            // filePath[0]. All checks are substring matches.
            if (GameData.GetInstance().map.OverlayPath.Contains("MODS") && GameData.GetInstance().map.OverlayPath.Contains("Overlays"))
            {
                foreach (Mod activeMod in MainMenu.activeMods)
                {
                    if (GameData.GetInstance().map.OverlayPath.Contains(activeMod.name))
                    {
                        DirectoryInfo[] directories = new DirectoryInfo(activeMod.installLocation).GetDirectories();
                        foreach (DirectoryInfo directoryInfo in directories)
                        {
                            if (directoryInfo.Name == "Overlays")
                            {
                                FileInfo[] files = directoryInfo.GetFiles();
                                foreach (FileInfo fileInfo in files)
                                {
                                    if (GameData.GetInstance().map.OverlayPath.Contains(fileInfo.Name))
                                    {
                                        GameData.GetInstance().map.OverlayPath = fileInfo.FullName;
                                        filePath[0] = fileInfo.FullName;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // A map's first manual overlay starts fully opaque; a map that already had one keeps
            // its saved opacity.
            if (string.IsNullOrEmpty(GameData.GetInstance().map.OverlayPath))
            {
                GameData.GetInstance().map.OverlayOpacity = 1f;
            }

            GameData.GetInstance().map.OverlayPath = filePath[0];
        }

        UnityWebRequest request = UnityWebRequestTexture.GetTexture("file://" + filePath[0]);
        yield return request.SendWebRequest();
        // Any exception while building the sprite or applying the saved values is caught and
        // ignored, leaving the overlay as it was.
        try
        {
            // new Vector2() puts the pivot at the sprite's bottom-left corner, so the stored
            // position is that corner.
            spriteRenderer.sprite = Sprite.Create(DownloadHandlerTexture.GetContent(request), new Rect(0, 0, DownloadHandlerTexture.GetContent(request).width, DownloadHandlerTexture.GetContent(request).height), new Vector2());
            // The stored position is applied when either x or y differs from the current ones.
            if (GameData.GetInstance().map.OverlayPosX != gameObject.transform.position.x || GameData.GetInstance().map.OverlayPosY != gameObject.transform.position.y)
            {
                gameObject.transform.position = new(GameData.GetInstance().map.OverlayPosX, GameData.GetInstance().map.OverlayPosY, gameObject.transform.position.z);
            }

            // Map leaves OverlayScale at 0 until the user scales, so 0 means keep the current
            // scale; otherwise the value is applied to all three axes.
            if (GameData.GetInstance().map.OverlayScale != gameObject.transform.localScale.x && GameData.GetInstance().map.OverlayScale != 0)
            {
                gameObject.transform.localScale = new(GameData.GetInstance().map.OverlayScale, GameData.GetInstance().map.OverlayScale, GameData.GetInstance().map.OverlayScale);
            }

            spriteRenderer.color = new(1, 1, 1, GameData.GetInstance().map.OverlayOpacity);
        }
        catch { }
    }
}
