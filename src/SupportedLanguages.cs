/*
 * Inspector holder for per-language fonts, title sprites and language text files, with no logic of
 * its own.
 */
using UnityEngine;

public class SupportedLanguages : MonoBehaviour
{
    public Font DefaultFont;
    public Font TraditionalChineseFont;
    public Font SimplifiedChineseFont;
    public Sprite DefaultTitle;
    public Sprite TraditionalChineseTitle;
    public Sprite SimplifiedChineseTitle;
    public TextAsset[] LanguageFiles;
}
