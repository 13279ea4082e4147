/*
 * Field attribute holding path strings; Paths is never null, as a null array becomes empty.
 */
using System;

/// <summary>
/// シリアライズフィールドを子オブジェクトのパスで結び付ける（"" は自身）
/// </summary>
[AttributeUsage( AttributeTargets.Field )]
public class ObjectSetAttribute : Attribute
{
	public string[] Paths { get; private set; }

	public ObjectSetAttribute( params string[] paths )
	{
		Paths = paths ?? new string[0];
	}
}
