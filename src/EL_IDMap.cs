using System;
using System.Collections.Generic;

/// <summary>
/// ID をキーに取得するための Dictionary 。
/// </summary>
public class EL_IDMap<T_ID, T_VALUE> : Dictionary<T_ID, T_VALUE>
	where T_ID : IComparable
	where T_VALUE : EL_IDMapValue<T_ID>
{
	/// <summary>
	/// 無効な値と判定する ID 。
	/// </summary>
	private readonly T_ID mInvalidID;


	/// <summary>
	/// コンストラクタ。
	/// </summary>
	public EL_IDMap(T_VALUE[] iArray, T_ID iInvalidID)
	{
		mInvalidID = iInvalidID;
		for (var i = 0; i < iArray.Length; ++i) {
			var id = iArray[i].GetID();
			// An entry whose ID equals the invalid ID is skipped and never added.
			if (id.CompareTo(mInvalidID) == 0) {
				continue;
			}

			// With duplicate IDs, the first entry in the array wins.
			if (this.ContainsKey(id)) {
				continue;
			}

			this.Add(id, iArray[i]);
		}
	}


	/// <summary>
	/// ID に対応した値を取得する。
	/// </summary>
	public T_VALUE Get(T_ID iID)
	{
		var value = default(T_VALUE);
		// Returns default(T_VALUE) when the ID is absent instead of throwing.
		this.TryGetValue(iID, out value);
		return value;
	}
}
