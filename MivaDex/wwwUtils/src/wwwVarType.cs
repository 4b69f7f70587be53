/*
 * Selects how wwwPost encodes each part: Field sends value text, File sends image as JPEG.
 */
namespace MivaDex.wwwUtils {
    public enum wwwVarType {
        Field,
        File
    };
}
