/// <summary>
/// Contract for objects whose text can be set and read.
/// </summary>
interface IBoard
{
    void SetText(string str);
    string GetText();
}
