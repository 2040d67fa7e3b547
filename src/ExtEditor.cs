/*
 * Provides static helpers that copy NGUI widget settings onto Unity UI components: sizes and
 * pivots onto RectTransform, sprite type and fill settings onto Image, and label pivot and
 * alignment onto Text anchors. Sprite lookup goes through a scene AtlasConverter instance that is
 * found once and cached in a static field, and that instance's atlas fields supply the default
 * atlases. Text effect helpers get or add Shadow, Outline and UIGradient components, or destroy
 * them immediately. SetDepth reorders every child of a transform's parent with CurveSorter, which
 * ranks by panel or widget depth and breaks ties by name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vector4 = UnityEngine.Vector4;

[ExecuteInEditMode]
public class AtlasConverter : MonoBehaviour
{
    public UIAtlas nguiAtlas;
    /// <summary>
    /// Default atlas for GetSpriteFromName when no atlas is passed in; it is searched first.
    /// </summary>
    public uGUIAtlas uguiAtlas;
    public UIAtlas nguiAtlas2;
    /// <summary>
    /// Fallback atlas, searched only when the lookup in uguiAtlas finds nothing.
    /// </summary>
    public uGUIAtlas uguiAtlas2;
    public bool update;
    public GameObject cangeAtlas;
    /// <summary>
    /// Scene instance, filled lazily by GetSpriteFromName through FindObjectOfType; while no
    /// AtlasConverter exists it stays null, so the search repeats on each call.
    /// </summary>
    private static AtlasConverter instance;

    void Update()
    {
        if (update)
        {
            update = false;
        }
    }

    private static void UpdateAtlasSprites(UIAtlas nguiAtlas, uGUIAtlas uguiAtlas)
    {
    }

    /// <summary>
    /// Packs NGUI border values in the order Unity sprite borders use: x left, y bottom, z right, w
    /// top.
    /// </summary>
    private static Vector4 GetSpriteBorder(UISpriteData uiSpriteData)
    {
        return new Vector4(uiSpriteData.borderLeft, uiSpriteData.borderBottom, uiSpriteData.borderRight,
            uiSpriteData.borderTop);
    }

    /// <summary>
    /// Returns null without logging when no AtlasConverter is in the scene, even if an atlas is
    /// passed in. A passed atlas is searched alone with its default arguments and no miss is logged
    /// here; otherwise the instance's first atlas and then its second are searched, and a miss is
    /// logged only when debug is set.
    /// </summary>
    public static Sprite GetSpriteFromName(string spriteName, uGUIAtlas uguiAtlas = null, bool debug = true)
    {
        if (instance == null)
        {
            instance = (AtlasConverter) FindObjectOfType(typeof(AtlasConverter));
        }

        if (instance != null)
        {
            // Keeps only the last path segment, so "ui/icons/coin" becomes "coin"; a name with no
            // slash passes through unchanged.
            spriteName = spriteName.Split('/')[spriteName.Split('/').Length - 1];

            Sprite sprite = null;

            if (uguiAtlas != null)
            {
                sprite = uguiAtlas.GetSprite(spriteName);
            }
            else if (instance.uguiAtlas)
            {
                sprite = instance.uguiAtlas.GetSprite(spriteName, false);
                if (!sprite)
                {
                    if (instance.uguiAtlas2)
                    {
                        sprite = instance.uguiAtlas2.GetSprite(spriteName, false);
                    }
                }

                if (!sprite && debug)
                {
                    Debug.LogError("Sprite not found:" + spriteName + " in atlases!");
                }
            }
            else
            {
                // Reached when no atlas is passed and the instance has no first atlas; the result
                // stays null.
                Debug.LogWarning("No atlas found!:", instance.gameObject);
            }

            return sprite;
        }

        return null;
    }

    /// <summary>
    /// Copies pixel width and height into sizeDelta and the widget's pivot offset into pivot;
    /// anchors are left untouched, so sizeDelta equals the visible size only when the anchors
    /// coincide.
    /// </summary>
    public static void SetSameSize(RectTransform rectTransform, UIWidget uiWidget)
    {
        rectTransform.sizeDelta = new Vector2(uiWidget.width, uiWidget.height);
        rectTransform.pivot = uiWidget.pivotOffset;
    }

    public static void SetSameSize(RectTransform rectTransform, XmlLabel uiWidget)
    {
        rectTransform.sizeDelta = new Vector2(uiWidget.width, uiWidget.height);
        // XmlLabel exposes its pivot as an enum, so the normalized offset is computed through
        // NGUIMath.
        rectTransform.pivot = NGUIMath.GetPivotOffset(uiWidget.pivot);
    }

    public static void SetSameSize(RectTransform rectTransform, XmlSprite uiWidget)
    {
        rectTransform.sizeDelta = new Vector2(uiWidget.width, uiWidget.height);
        rectTransform.pivot = uiWidget.pivotOffset;
    }

    /// <summary>
    /// Maps the NGUI sprite type to the Image type, and for Filled also copies the fill amount,
    /// method, origin and direction. Advanced has no Image counterpart, so it only logs and leaves
    /// the image type as it was; enum values not listed throw.
    /// </summary>
    public static void SetSameType(Image image, UISprite sprite)
    {
        switch (sprite.type)
        {
            case UISprite.Type.Simple:
                image.type = Image.Type.Simple;
                break;
            case UISprite.Type.Sliced:
                image.type = Image.Type.Sliced;
                break;
            case UISprite.Type.Tiled:
                image.type = Image.Type.Tiled;
                break;
            case UISprite.Type.Filled:
                image.type = Image.Type.Filled;
                image.fillAmount = sprite.fillAmount;
                switch (sprite.fillDirection)
                {
                    case UISprite.FillDirection.Radial360:
                        image.fillMethod = Image.FillMethod.Radial360;
                        break;
                    case UISprite.FillDirection.Radial180:
                        image.fillMethod = Image.FillMethod.Radial180;
                        break;
                    case UISprite.FillDirection.Radial90:
                        image.fillMethod = Image.FillMethod.Radial90;
                        break;
                    case UISprite.FillDirection.Horizontal:
                        image.fillMethod = Image.FillMethod.Horizontal;
                        break;
                    case UISprite.FillDirection.Vertical:
                        image.fillMethod = Image.FillMethod.Vertical;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                // Origin and direction depend on the fill method, so this second switch runs after
                // the method is set.
                switch (sprite.fillDirection)
                {
                    case UISprite.FillDirection.Horizontal:
                    case UISprite.FillDirection.Vertical:
                        if (sprite.invert == false)
                        {
                            // Only the int value matters here: for Vertical fills 0 and 1 are read
                            // as Bottom and Top, so a non-inverted fill starts at the bottom and
                            // an inverted one at the top.
                            image.fillOrigin = (int) Image.OriginHorizontal.Left;
                        }
                        else
                        {
                            image.fillOrigin = (int) Image.OriginHorizontal.Right;
                        }

                        break;
                    case UISprite.FillDirection.Radial360:

                        image.fillOrigin = (int) Image.Origin360.Top;
                        // Radial360 and Radial90 turn clockwise when invert is set, while
                        // Radial180 below uses the opposite sense.
                        image.fillClockwise = sprite.invert;
                        break;
                    case UISprite.FillDirection.Radial90:

                        image.fillOrigin = (int) Image.Origin90.BottomLeft;
                        image.fillClockwise = sprite.invert;
                        break;
                    case UISprite.FillDirection.Radial180:
                        image.fillOrigin = (int) Image.Origin180.Bottom;
                        image.fillClockwise = !sprite.invert;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                break;
            case UISprite.Type.Advanced:
                Debug.LogError("Wrong type");
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public static void SetSameType(Image image, XmlSprite sprite)
    {
        // Copies the four fill fields into a temporary UISprite so the mapping above is reused;
        // other UISprite fields keep their defaults.
        var p = new UISprite();
        p.type = sprite.type;
        p.fillAmount = sprite.fillAmount;
        p.fillDirection = sprite.fillDirection;
        p.invert = sprite.invert;
        SetSameType(image, p);
    }

    /// <summary>
    /// Derives a horizontal step dx (-1 left, 0 center, 1 right) and a vertical step dy (-1 top, 0
    /// middle, 1 bottom) from the pivot, then lets an explicit text alignment override dx; any
    /// other alignment value keeps the pivot's dx. For example, pivot BottomRight with alignment
    /// Left gives dx -1 and dy 1, which selects LowerLeft.
    /// </summary>
    public static void SetSameAligment(Text text, UILabel label)
    {
        var dx = 0;
        var dy = 0;

        if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Left ||
            label.pivot == UIWidget.Pivot.BottomLeft)
        {
            dx = -1;
        }

        if (label.pivot == UIWidget.Pivot.TopRight || label.pivot == UIWidget.Pivot.Right ||
            label.pivot == UIWidget.Pivot.BottomRight)
        {
            dx = 1;
        }

        if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Top ||
            label.pivot == UIWidget.Pivot.TopRight)
        {
            dy = -1;
        }

        if (label.pivot == UIWidget.Pivot.BottomLeft || label.pivot == UIWidget.Pivot.Bottom ||
            label.pivot == UIWidget.Pivot.BottomRight)
        {
            dy = 1;
        }

        switch (label.alignment)
        {
            case NGUIText.Alignment.Left:
            case NGUIText.Alignment.Justified:
                dx = -1;
                break;
            case NGUIText.Alignment.Center:
                dx = 0;
                break;
            case NGUIText.Alignment.Right:
                dx = 1;
                break;
        }

        // MiddleCenter covers dx 0 and dy 0, and it is also the result if none of the branches
        // below match.
        var textAnchor = TextAnchor.MiddleCenter;

        if (dy == -1)
        {
            if (dx == -1)
            {
                textAnchor = TextAnchor.UpperLeft;
            }

            if (dx == 0)
            {
                textAnchor = TextAnchor.UpperCenter;
            }

            if (dx == 1)
            {
                textAnchor = TextAnchor.UpperRight;
            }
        }

        if (dy == 0)
        {
            if (dx == -1)
            {
                textAnchor = TextAnchor.MiddleLeft;
            }

            if (dx == 0)
            {
                textAnchor = TextAnchor.MiddleCenter;
            }

            if (dx == 1)
            {
                textAnchor = TextAnchor.MiddleRight;
            }
        }

        if (dy == 1)
        {
            if (dx == -1)
            {
                textAnchor = TextAnchor.LowerLeft;
            }

            if (dx == 0)
            {
                textAnchor = TextAnchor.LowerCenter;
            }

            if (dx == 1)
            {
                textAnchor = TextAnchor.LowerRight;
            }
        }

        text.alignment = textAnchor;
    }

    /// <summary>
    /// Same mapping as the UILabel overload, read from XmlLabel's pivot and alignment; a change to
    /// one should be made to both.
    /// </summary>
    public static void SetSameAligment(Text text, XmlLabel label)
    {
        var dx = 0;
        var dy = 0;

        if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Left ||
            label.pivot == UIWidget.Pivot.BottomLeft)
        {
            dx = -1;
        }

        if (label.pivot == UIWidget.Pivot.TopRight || label.pivot == UIWidget.Pivot.Right ||
            label.pivot == UIWidget.Pivot.BottomRight)
        {
            dx = 1;
        }

        if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Top ||
            label.pivot == UIWidget.Pivot.TopRight)
        {
            dy = -1;
        }

        if (label.pivot == UIWidget.Pivot.BottomLeft || label.pivot == UIWidget.Pivot.Bottom ||
            label.pivot == UIWidget.Pivot.BottomRight)
        {
            dy = 1;
        }

        switch (label.alignment)
        {
            case NGUIText.Alignment.Left:
            case NGUIText.Alignment.Justified:
                dx = -1;
                break;
            case NGUIText.Alignment.Center:
                dx = 0;
                break;
            case NGUIText.Alignment.Right:
                dx = 1;
                break;
        }

        var textAnchor = TextAnchor.MiddleCenter;

        if (dy == -1)
        {
            if (dx == -1)
            {
                textAnchor = TextAnchor.UpperLeft;
            }

            if (dx == 0)
            {
                textAnchor = TextAnchor.UpperCenter;
            }

            if (dx == 1)
            {
                textAnchor = TextAnchor.UpperRight;
            }
        }

        if (dy == 0)
        {
            if (dx == -1)
            {
                textAnchor = TextAnchor.MiddleLeft;
            }

            if (dx == 0)
            {
                textAnchor = TextAnchor.MiddleCenter;
            }

            if (dx == 1)
            {
                textAnchor = TextAnchor.MiddleRight;
            }
        }

        if (dy == 1)
        {
            if (dx == -1)
            {
                textAnchor = TextAnchor.LowerLeft;
            }

            if (dx == 0)
            {
                textAnchor = TextAnchor.LowerCenter;
            }

            if (dx == 1)
            {
                textAnchor = TextAnchor.LowerRight;
            }
        }

        text.alignment = textAnchor;
    }


    /// <summary>
    /// Outline derives from Shadow, so GetComponents&lt;Shadow&gt; also returns outlines. The exact
    /// type check skips them and returns the first plain shadow, adding a new Shadow when there is
    /// none.
    /// </summary>
    public static Shadow GetShadow(Text text)
    {
        foreach (Shadow s in text.GetComponents<Shadow>())
        {
            if (s != null && s.GetType() != typeof(Outline))
            {
                return s;
            }
        }

        return text.gameObject.AddComponent<Shadow>() as Shadow;
    }

    /// <summary>
    /// Returns the existing Outline or adds one, so repeated calls keep a single outline.
    /// </summary>
    public static Outline GetOutline(Text text)
    {
        var outline = text.gameObject.GetComponent<Outline>();
        return outline != null ? outline : text.gameObject.AddComponent<Outline>();
    }

    /// <summary>
    /// Applies the same exact-type filter so any outlines on the text survive; matching components
    /// are removed at once rather than at the end of the frame.
    /// </summary>
    public static void DestroyShadows(Text text)
    {
        foreach (Shadow s in text.GetComponents<Shadow>())
        {
            if (s != null && s.GetType() != typeof(Outline))
            {
                NGUITools.DestroyImmediate(s);
            }
        }
    }

    public static void DestroyOutlines(Text text)
    {
        foreach (Outline o in text.GetComponents<Outline>())
        {
            if (o != null)
            {
                NGUITools.DestroyImmediate(o);
            }
        }
    }

    public static void DestroyGradients(Text text)
    {
        foreach (UIGradient o in text.GetComponents<UIGradient>())
        {
            if (o != null)
            {
                NGUITools.DestroyImmediate(o);
            }
        }
    }

    /// <summary>
    /// Get-or-add in the same way as GetOutline.
    /// </summary>
    public static UIGradient GetGradient(Text text)
    {
        var gradient = text.gameObject.GetComponent<UIGradient>();
        return gradient != null ? gradient : text.gameObject.AddComponent<UIGradient>();
    }

    /// <summary>
    /// Adds a new EventTrigger on every call, so calling twice on one object leaves two triggers.
    /// Each dictionary key becomes one entry whose listener ignores the event data and runs the
    /// mapped action.
    /// </summary>
    public static void AddEvents(GameObject o, Dictionary<EventTriggerType, System.Action> listActions)
    {
        var eventTrigger = o.AddComponent<EventTrigger>();
        eventTrigger.triggers = new List<EventTrigger.Entry>();

        foreach (var listAction in listActions)
        {
            var type = listAction.Key;
            var action = listAction.Value;
            var entry = new EventTrigger.Entry
            {
                eventID = type, callback = new EventTrigger.TriggerEvent()
            };

            entry.eventID = type;
            // The lambda captures the action declared in this iteration, so each entry calls its
            // own action and not the last one.
            entry.callback.AddListener((_) => { action(); });
            eventTrigger.triggers.Add(entry);
        }
    }

    public static void SetUVRect(RawImage image, UI2DSprite sprite)
    {
    }

    public static void SetUVRect(RawImage image, UITexture sprite)
    {
    }

    /// <summary>
    /// Forwards with a null widget; the target overload uses that argument only in its error logs,
    /// so the sort is the same.
    /// </summary>
    public static void SetDepth(Transform transform1, XmlLabel depth)
    {
        SetDepth(transform1, default(UIWidget));
    }

    public static void SetDepth(Transform transform1, XmlSprite depth)
    {
        SetDepth(transform1, default(UIWidget));
    }

    /// <summary>
    /// The depth argument appears only in the error logs; the new order comes from the components
    /// on each sibling. Every child of the parent, not just transform1, is sorted ascending by
    /// CurveSorter and given sibling indices 0, 1, 2 and so on, so higher-depth objects come later
    /// and render on top in Unity UI.
    /// </summary>
    public static void SetDepth(Transform transform1, UIWidget depth)
    {
        if (transform1 == null)
        {
            Debug.LogError("No transform to set depth:" + transform1);
            Debug.LogError(depth);
            Debug.LogError(transform1);
            return;
        }

        if (transform1.parent == null)
        {
            Debug.LogError("No transform parent to set depth:" + transform1.parent);
            Debug.LogError(depth);
            Debug.LogError(transform1);
            Debug.LogError(transform1.parent);
            return;
        }

        // Children are copied to a list first because sibling indices change while the loop below
        // reassigns them.
        List<Transform> curTrans = new List<Transform>();
        foreach (Transform transform in transform1.parent)
        {
            curTrans.Add(transform);
        }

        curTrans.Sort(new CurveSorter());

        int counter = 0;
        foreach (Transform tr in curTrans)
        {
            tr.SetSiblingIndex(counter);
            counter++;
        }
    }

    /// <summary>
    /// Routes through the XmlSprite overload, which ends in the same sibling sort.
    /// </summary>
    public static void SetDepthPanel(Transform transform1, UIPanel depth)
    {
        SetDepth(transform1, default(XmlSprite));
    }
}

/// <summary>
/// Orders transforms by NGUI depth for SetDepth.
/// </summary>
public class CurveSorter : IComparer<Transform>
{
    /// <summary>
    /// A UIPanel depth takes precedence over a UIWidget depth on the same object, and an object
    /// with neither counts as depth 0. Equal depths fall back to an ordinal name comparison with
    /// the arguments swapped, so names sort descending: siblings x at 5, a at 2 and b at 2 end up
    /// ordered b, a, x.
    /// </summary>
    public int Compare(Transform c1, Transform c2)
    {
        var int1 = 0;
        var int2 = 0;
        if (c1.GetComponent<UIPanel>() != null)
        {
            int1 = c1.GetComponent<UIPanel>().depth;
        }
        else if (c1.GetComponent<UIWidget>() != null)
        {
            int1 = c1.GetComponent<UIWidget>().depth;
        }

        if (c2.GetComponent<UIPanel>() != null)
        {
            int2 = c2.GetComponent<UIPanel>().depth;
        }
        else if (c2.GetComponent<UIWidget>() != null)
        {
            int2 = c2.GetComponent<UIWidget>().depth;
        }
        
        
        if (int1 == int2)
        {
            return string.Compare(c2.name, c1.name, System.StringComparison.Ordinal);
        }

        // Negative when c1 has the lower depth, so lower depths sort first; depth 2 against depth
        // 5 gives -3.
        return int1 - int2;
    }
}
