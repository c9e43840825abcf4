using System.Linq;

public abstract partial class ILoadStreamUser
{
    /// <summary>
    /// Starts one access: builds the request for path from getStreamType and getPostMessage, and
    /// runs a TStrmAs stream that parses the answer into Tdata and reports back here.
    /// </summary>
    void startAccess<Tdata, TStrmAs>(string path)
    where Tdata : class
    where TStrmAs : ILoadStreamingAssets, new()
    {
        setStarted();
        this.path = path;

        var factory = new WWWFactory(this, getStreamType(), path, getPostMessage());
        wwwForm = factory.form_collection.Select(c => new WwwPostParam { key = c.Key, value = c.Value }).ToList();

        // A loader destroyed mid-access drops its request.
        toDestroy = () => factory.Dispose();

        var stream = new TStrmAs().setFromInfo(new ILoadStreamInfo(this)).setDelegete(typeof(Tdata));
        StartCoroutine(stream.Get<Tdata>(factory));
    }
}
