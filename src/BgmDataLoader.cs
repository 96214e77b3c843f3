/// <summary>
/// Per-id BGM loader: Init must run before loading, because the id selects the URL, the version and
/// the logged file name through BgmDataLoaderManager.
/// </summary>
public class BgmDataLoader : AssetBundleLoader
{
	protected override void Awake()
	{
		base.Awake();
	}

	public void Init(int _id)
	{
		this.id = _id;
		this.filename = BgmDataLoaderManager.ab_filename + this.id.ToString("d3");
	}

	public override string GetUrl()
	{
		return BgmDataLoaderManager.Instance.GetUrl(this.id);
	}

	public override int GetVersion()
	{
		return BgmDataLoaderManager.Instance.GetVersion(this.id);
	}

	public int id;
}
