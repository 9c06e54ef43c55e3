/// <summary>
/// The store or platform a build is distributed through.
/// </summary>
public enum EnvironmentMarketplace {
	unknown,
	apple,
	ios,
	googlePlay,
	amazon,
	steam,
	itchio
}
