/// <summary>
/// ローダ機器に貸し出す辞書たちの親クラス辞書化元君
/// </summary> 
public abstract class UriOfBase
{
	/// <summary>
	/// Key names for entries; the implicit values run from 0 (elements) to 6 (decorat).
	/// </summary>
	public enum key{
		elements,
		position,
		rotation,
		scale,
		name,
		basedir,
		decorat,
		
	}
}
