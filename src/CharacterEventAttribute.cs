using System;

/// <summary>
/// キャラクターイベントハンドラにサポートされているメソッドにつける属性
/// </summary>
[System.AttributeUsage(AttributeTargets.Method, Inherited=true)]
public class CharacterEventAttribute : Attribute {
}
