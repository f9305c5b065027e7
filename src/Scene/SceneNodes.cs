using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The plain objects the scene and the prefabs are made of: art is left blank, a text is a Text,
/// a button is a Button with a text label.
/// </summary>
public static class SceneNodes
{
    public static GameObject Node(string name, Transform parent, bool active = true)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(parent, false);
        node.SetActive(active);
        return node;
    }

    public static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        GameObject node = Node(name, parent);
        node.transform.localPosition = localPosition;
        return node;
    }

    /// <summary>
    /// A text; a localised one translates its text as a key of the Game table.
    /// </summary>
    public static Text Label(string name, Transform parent, string text, bool localised = false)
    {
        GameObject label = Node(name, parent);
        Text component = label.AddComponent<Text>();
        component.text = text;
        if (localised)
        {
            label.AddComponent<UILocTextLabel>();
        }
        return component;
    }

    /// <summary>
    /// A button with its label, or none when caption is null.
    /// </summary>
    public static GameObject ButtonNode(string name, Transform parent, string caption, bool localised = false)
    {
        GameObject button = Node(name, parent);
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        if (caption != null)
        {
            Label("Label", button.transform, caption, localised);
        }
        return button;
    }
}
