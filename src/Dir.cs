/// <summary>
/// Four directions running clockwise from Up, valued zero through three for Left.
/// </summary>
public enum Dir { Up, Right, Down, Left }
