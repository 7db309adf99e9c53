/*
 * Lists 20 URL escape reference characters: the URI reserved characters plus percent and space.
 */
using System.Security.Cryptography;


public static class HttpUrlUtil
{
    /// <summary>
    /// URL转义参考字符
    /// </summary>
    private static readonly string[] EscapeReferenceCharacterStrings =
    {
        "%", "!", "*", "'", "(", ")", ";", ":", "@", "&", "=", "+", "$", ",", @"/", "?", "#", "[", "]", @" "
    };
}
