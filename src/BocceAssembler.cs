/// <summary>
/// A CurlingStoneLookAssembler subclass that adds nothing of its own.
/// </summary>
public class BocceAssembler : CurlingStoneLookAssembler {}
