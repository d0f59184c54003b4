// Physics layers of the scenes that the scripts use by name (see Tags for the numbered ones).
public enum Layers
{
    Roof = 13
}
