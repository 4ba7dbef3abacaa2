/// <summary>
/// Content origins; Test shares the thirties range with Server.
/// </summary>
public enum Source {
    Internal = 10,
    Local = 20,
    Server = 30,
    Test = 31
}
