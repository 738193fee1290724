// Part of the stand-in for the Unity player: the generic Dialog scene (DialogUtil's confirm, yes/no and three-button
// dialogs). Every Dialog scene has a backdrop Image on its root and the panel as child 0 (Dialog.cs).
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>A dialog's root: the backdrop Image, the panel as child 0, then T with its fields filled (or left for
        /// the caller to fill once it has set its own).</summary>
        static T DialogRoot<T>(string name, bool fill = true) where T : Component
        {
            GameObject root = Kit.Child(null, name, typeof(Image));
            Kit.Child(root.transform, "Panel", typeof(RectTransform));
            T dialog = root.AddComponent<T>();
            if (fill) Kit.Fill(dialog);
            return dialog;
        }

        static void Dialog()
        {
            var dialog = DialogRoot<DialogSampleScript>("Dialog");
            Transform panel = dialog.transform.GetChild(0);
            // Title and bodies sit in groups of their own; the code hides a body's group.
            foreach (Text text in new[] { dialog.dialogTitle, dialog.dialogBody, dialog.dialogBody3Buttons })
                text.transform.SetParent(Kit.Child(panel, text.name + "Group", typeof(RectTransform)).transform, false);
            Buttons(dialog.group1Button, 1);
            Buttons(dialog.group2Buttons, 2);
            Buttons(dialog.group3Buttons, 3);
        }

        static void Buttons(GameObject group, int count)
        {
            group.AddComponent<RectTransform>();
            for (int i = 0; i < count; i++)
                Kit.Child(Kit.Child(group.transform, "Button" + i, typeof(Image), typeof(Button)).transform, "Text", typeof(Text));
        }
    }
}
