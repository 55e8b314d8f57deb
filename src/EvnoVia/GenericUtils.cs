using UnityEngine;
using UnityEngine.UI;

namespace EvnoVia
{
    public static class GenericUtils
    {
        /// <summary>
        /// Builds a dot-separated path from the root down, each name prefixed with a dot, e.g.
        /// ".Canvas.Panel.Button" for a button two levels deep.
        /// </summary>
        public static string GetGameObjectPath(GameObject obj)
        {
            string path = $".{obj.name}";
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                path = $".{obj.name}{path}";
            }
            return path;
        }

        /// <summary>
        /// This extension computes the anchored position in a canvas for a given world position.
        /// </summary>
        /// <param name="canvasRectTransform">RectTransform component of a canvas to compute the anchored position in.</param>
        /// <param name="worldPos">The position in world space.</param>
        /// <returns>The anchored position of the Canvas, relative to its RectTransform, that is in the same location as the given world position.</returns>
        public static Vector2 WorldToCanvasPosition(Vector3 worldPos, RectTransform canvasRectTransform)
        {
            // Step 1: Transform the world position into viewport space.
            Vector2 viewportPos = Camera.main.WorldToViewportPoint(worldPos);

            // Step 2: Transform viewport coordinates into canvas space.
            return ViewportToCanvasPosition(viewportPos, canvasRectTransform);
        }

        /// <summary>
        /// This extension computes the anchored position in a canvas for a given screen position.
        /// </summary>
        /// <param name="canvasRectTransform">RectTransform component of a canvas to compute the anchored position in.</param>
        /// <param name="screenPos">The position in screen space.</param>
        /// <returns>The anchored position of the Canvas, relative to its RectTransform, that is in the same location as the given screen position.</returns>
        public static Vector2 ScreenToCanvasPosition(Vector3 screenPos, RectTransform canvasRectTransform)
        {
            // Step 1: Transform the screen position into viewport space.
            Vector2 viewportPos = Camera.main.ScreenToViewportPoint(screenPos);

            // Step 2: Transform viewport coordinates into canvas space.
            return ViewportToCanvasPosition(viewportPos, canvasRectTransform);
        }

        /// <summary>
        /// Assumes the canvas pivot is centred: viewport (0,0) maps to minus half the canvas size
        /// and (1,1) to plus half, e.g. x 0.75 on a 800-wide canvas gives 200.
        /// </summary>
        public static Vector2 ViewportToCanvasPosition(Vector2 viewportPos, RectTransform canvasRectTransform)
        {
            // sizeDelta equals the canvas size only when its anchors coincide, as on a root
            // canvas; with stretched anchors this offset would be wrong.
            return new Vector2(viewportPos.x * canvasRectTransform.sizeDelta.x - canvasRectTransform.sizeDelta.x * 0.5f,
                               viewportPos.y * canvasRectTransform.sizeDelta.y - canvasRectTransform.sizeDelta.y * 0.5f);
        }

        public enum image_filter_type
        {
            IMAGE_FILTER_NEAREST,
            IMAGE_FILTER_BILINEAR,
            IMAGE_FILTER_AVERAGE,
        };

        /// <summary>
        /// Returns a new RGBA32 texture without mipmaps; the source must be readable, since
        /// GetPixels reads mip level 0 on the CPU.
        /// </summary>
        public static Texture2D ResizeTexture(Texture2D pSource, GenericUtils.image_filter_type pFilterMode, float pScale)
        {
            //*** Variables
            int i;

            //*** Get All the source pixels
            Color[] aSourceColor = pSource.GetPixels(0);
            Vector2 vSourceSize = new Vector2(pSource.width, pSource.height);

            //*** Calculate New Size
            float xWidth = Mathf.RoundToInt((float)pSource.width * pScale);
            float xHeight = Mathf.RoundToInt((float)pSource.height * pScale);

            //*** Make New
            Texture2D oNewTex = new Texture2D((int)xWidth, (int)xHeight, TextureFormat.RGBA32, false);

            //*** Make destination array
            int xLength = (int)xWidth * (int)xHeight;
            Color[] aColor = new Color[xLength];

            // Source pixels covered by one destination pixel, e.g. 3.0 when shrinking 300 to 100;
            // only the average filter uses it.
            Vector2 vPixelSize = new Vector2(vSourceSize.x / xWidth, vSourceSize.y / xHeight);

            //*** Loop through destination pixels and process
            Vector2 vCenter = new Vector2();
            for (i = 0; i < xLength; i++)
            {

                //*** Figure out x&y
                float xX = (float)i % xWidth;
                float xY = Mathf.Floor((float)i / xWidth);

                //*** Calculate Center
                vCenter.x = (xX / xWidth) * vSourceSize.x;
                vCenter.y = (xY / xHeight) * vSourceSize.y;

                //*** Do Based on mode
                //*** Nearest neighbour (testing)
                if (pFilterMode == GenericUtils.image_filter_type.IMAGE_FILTER_NEAREST)
                {

                    //*** Nearest neighbour (testing)
                    vCenter.x = Mathf.Min(Mathf.Round(vCenter.x), vSourceSize.x - 1);
                    vCenter.y = Mathf.Min(Mathf.Round(vCenter.y), vSourceSize.y - 1);

                    //*** Calculate source index
                    int xSourceIndex = (int)((vCenter.y * vSourceSize.x) + vCenter.x);

                    //*** Copy Pixel
                    aColor[i] = aSourceColor[xSourceIndex];
                }

                //*** Bilinear
                else if (pFilterMode == GenericUtils.image_filter_type.IMAGE_FILTER_BILINEAR)
                {

                    //*** Get Ratios
                    float xRatioX = vCenter.x - Mathf.Floor(vCenter.x);
                    float xRatioY = vCenter.y - Mathf.Floor(vCenter.y);

                    //*** Get Pixel index's
                    int xIndexTL = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Floor(vCenter.x));
                    // Only the right and bottom neighbours need clamping; floor of a non-negative
                    // centre is always in range.
                    int xIndexTR = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Min(Mathf.Ceil(vCenter.x), vSourceSize.x - 1));
                    int xIndexBL = (int)((Mathf.Min(Mathf.Ceil(vCenter.y), vSourceSize.y - 1) * vSourceSize.x) + Mathf.Floor(vCenter.x));
                    int xIndexBR = (int)((Mathf.Min(Mathf.Ceil(vCenter.y), vSourceSize.y - 1) * vSourceSize.x) + Mathf.Min(Mathf.Ceil(vCenter.x), vSourceSize.x - 1));

                    //*** Calculate Color
                    aColor[i] = Color.Lerp(Color.Lerp(aSourceColor[xIndexTL], aSourceColor[xIndexTR], xRatioX),
                                          Color.Lerp(aSourceColor[xIndexBL], aSourceColor[xIndexBR], xRatioX),
                                          xRatioY);
                }

                //*** Average
                else if (pFilterMode == GenericUtils.image_filter_type.IMAGE_FILTER_AVERAGE)
                {

                    //*** Calculate grid around point
                    int xXFrom = (int)Mathf.Max(Mathf.Floor(vCenter.x - (vPixelSize.x * 0.5f)), 0);
                    int xXTo = (int)Mathf.Min(Mathf.Ceil(vCenter.x + (vPixelSize.x * 0.5f)), vSourceSize.x);
                    int xYFrom = (int)Mathf.Max(Mathf.Floor(vCenter.y - (vPixelSize.y * 0.5f)), 0);
                    int xYTo = (int)Mathf.Min(Mathf.Ceil(vCenter.y + (vPixelSize.y * 0.5f)), vSourceSize.y);

                    //*** Loop and accumulate
                    Color oColorTemp = new Color();
                    float xGridCount = 0;
                    for (int iy = xYFrom; iy < xYTo; iy++)
                    {
                        for (int ix = xXFrom; ix < xXTo; ix++)
                        {

                            //*** Get Color
                            oColorTemp += aSourceColor[(int)(((float)iy * vSourceSize.x) + ix)];

                            //*** Sum
                            xGridCount++;
                        }
                    }

                    //*** Average Color
                    aColor[i] = oColorTemp / (float)xGridCount;
                }
            }

            //*** Set Pixels
            oNewTex.SetPixels(aColor);
            oNewTex.Apply();

            //*** Return
            return oNewTex;
        }

        /// <summary>
        /// Splits the text into a description and content at the first blank line after the first
        /// quarter of the text, then adds text, link and image children to the scroll content in
        /// order.
        /// </summary>
        public static void GeneratePageContent(string text,
                                               string imageName,
                                               Text contentTextPrefab,
                                               Image contentImagePrefab,
                                               TextLink textLinkPrefab,
                                               RectTransform scrollRectContentTransform)
        {
            // Separate out the description and the content
            string[] parts = new string[2];
            // The search starts a quarter into the text so that an early blank line does not end
            // the description; if none is found, the whole text is the description.
            int splitIndex = text.IndexOf("\n\n",
                                          Mathf.CeilToInt(text.Length * 0.25f),
                                          System.StringComparison.Ordinal);
            parts[0] = splitIndex < 0 ? text : text.Substring(0, splitIndex);
            parts[1] = splitIndex < 0 ? "" : text.Substring(splitIndex + 2);

            for (int i = 0; i < parts.Length; i++)
            {
                // Check for hyperlinks
                int substringStart = 0;
                // Links are written as "[link" plus a prefix, the address, a closing bracket, the
                // label and "[/link]"; 11 characters are skipped to reach the address.
                int indexOfLink = parts[i].IndexOf("[link",
                                                   substringStart,
                                                   System.StringComparison.Ordinal);
                while (indexOfLink >= 0)
                {
                    // Display text up to the hyperlink
                    Text contentText = Object.Instantiate(contentTextPrefab);
                    contentText.text = parts[i].Substring(substringStart, indexOfLink - substringStart);
                    contentText.transform.SetParent(scrollRectContentTransform.transform, false);
                    contentText.transform.localScale = new Vector3(1, 1, 1);
                    // Each new child goes last, so children appear in the order they are created.
                    contentText.transform.SetSiblingIndex(scrollRectContentTransform.childCount - 1);

                    // Display hyperlink text
                    int substringHyperlinkStart = indexOfLink + 11;
                    string hyperlinkUri = parts[i].Substring(substringHyperlinkStart,
                                                             parts[i].IndexOf("]",
                                                                              indexOfLink,
                                                                              System.StringComparison.Ordinal) - 1 - substringHyperlinkStart);
                    substringHyperlinkStart = parts[i].IndexOf("]",
                                                               indexOfLink,
                                                               System.StringComparison.Ordinal) + 1;
                    string hyperlinkText = parts[i].Substring(substringHyperlinkStart,
                                                              parts[i].IndexOf("[/link]",
                                                                               indexOfLink,
                                                                               System.StringComparison.Ordinal) - substringHyperlinkStart);
                    TextLink textLink = Object.Instantiate(textLinkPrefab);
                    textLink.Init(hyperlinkText, hyperlinkUri);
                    textLink.transform.SetParent(scrollRectContentTransform.transform, false);
                    textLink.transform.localScale = new Vector3(0.75f, 0.75f, 1);
                    textLink.transform.SetSiblingIndex(scrollRectContentTransform.childCount - 1);

                    // Start over and look for another link
                    substringStart = parts[i].IndexOf("[/link]",
                                                      substringStart,
                                                      System.StringComparison.Ordinal) + 7;
                    indexOfLink = parts[i].IndexOf("[link",
                                                   substringStart,
                                                   System.StringComparison.Ordinal);
                }

                Text content = Object.Instantiate(contentTextPrefab);
                content.text = parts[i].Substring(substringStart);
                content.transform.SetParent(scrollRectContentTransform.transform, false);
                content.transform.localScale = new Vector3(1, 1, 1);
                content.transform.SetSiblingIndex(scrollRectContentTransform.childCount - 1);

                // The image sits between the description and the content.
                if (i == 0)
                {
                    Image contentImage = Object.Instantiate(contentImagePrefab);
                    contentImage.sprite = Resources.Load<Sprite>($"images/{imageName}");
                    contentImage.transform.SetParent(scrollRectContentTransform.transform, false);
                    contentImage.transform.localScale = new Vector3(1, 1, 1);
                    contentImage.transform.SetSiblingIndex(scrollRectContentTransform.childCount - 1);
                }
            }
        }

        /// <summary>
        /// Throws if s names no member of T; case is ignored by default.
        /// </summary>
        public static T ParseEnum<T>(string s, bool ignoreCase = true)
        {
            return (T)System.Enum.Parse(typeof(T), s, ignoreCase);
        }
    }
}
