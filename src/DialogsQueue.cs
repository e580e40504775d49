using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс контролирует все открытые диалоговые окна, выравнивая их в видимой части игрового экрана
/// Новый диалог с более высоким приоритетом, будет отображен поверх более "ранних" диалогов
/// </summary>
public class DialogsQueue : MonoBehaviour
{
    public const float CAMERA_DEPTH = 200;
    public const float SCREENS_DEPTH = 150;
    public const float MAIN_UI_DEPTH = 100;
    public const float MAXIMUM_DEPTH = 60;
    public const float ZERO_DEPTH = 20;

    public const float DEPTH_DELTA = 20.0f;

    /// <summary>
    /// Holds the time scale seen when the first dialog opened, restored once the last one closes.
    /// </summary>
    float _lastTimeScale = 0;

    App _app;

    List<Transform> _queue = new List<Transform>();

    public void Initialize(App app)
    {
        _app = app;
    }

    /// <summary>
    /// Добавляет в очередь диалог и проставляет ему приоритет
    /// </summary>
    public void Push(Transform dialogTransform)
    {
        // A null transform is ignored and does not pause the game.
        if (dialogTransform == null)
            return;

        if (_queue.Count == 0)
        {
            _lastTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }

        _queue.Add(dialogTransform);
        RearrangeDialogs();
    }

    /// <summary>
    /// Удаление диалога из очереди (в случае, если был закрыт один из нижних диалогов)
    /// </summary>
    public void Remove(Transform dialogTransform)
    {
        if (_queue.Contains(dialogTransform))
        {
            _queue.Remove(dialogTransform);
            RearrangeDialogs();
        }

        // Checked even when the transform was not queued, so removing from an empty queue resets
        // the time scale again.
        if (_queue.Count == 0)
        {
            Time.timeScale = _lastTimeScale;
        }
    }

    /// <summary>
    /// Согласно прорядку очереди отображения диалогов - выставляет позиции диалогов
    /// </summary>
    void RearrangeDialogs()
    {
        float pos = ZERO_DEPTH;
        // Отображаем диалоги "заднем ходом"
        // при этом перекрывание диалогов происходит в соответствии с приоритетом диалогов в очереди
        for (int i = _queue.Count - 1; i >= 0; i--)
        {
            Transform tr = _queue[i];
            tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, pos);
            pos += DEPTH_DELTA;
        }
    }

    public T ShowDialog<T>(string prefabName) where T : AbstractDialog
    {
        string dialogPath = App.uiPath + "Dialogs/" + prefabName;
        GameObject prefab = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(dialogPath);

        T dialog = prefab.GetComponent<T>();

	    var t = prefab.transform;
	    // Parents the dialog to the UI camera at the origin before Push sets its depth.
	    t.parent = _app.uiCamera.transform;
		t.localPosition = Vector3.zero;

		Push(t);

        return dialog;
    }

    /// <summary>
    /// Removes from the queue before destroying so depths are rearranged and time resumes if it was
    /// the last.
    /// </summary>
    public void Close(AbstractDialog dialog)
    {
        Remove(dialog.transform);

        dialog.transform.parent = null;
        Destroy(dialog.gameObject);
    }

    public bool IsEmpty()
    {
        return _queue.Count == 0;
    }

	void OnDestroy ()
	{
		_app = null;
	}

}
