// パネルの頂点数を減らしたい時に使用
public interface IPanelVertexLimitet {
	/// <summary>
	/// Gives callers the UIPanel that the vertex limiting applies to.
	/// </summary>
	UIPanel GetUiPanel( );
}
