/*
 * A serializable value paired with a flag saying whether to use it. The plain Optional base lets
 * code refer to any Optional. The closed subclasses give Unity non-generic types to serialize for
 * common value kinds. Value can be read whatever UseValue says; the flag does not control it.
 */
using System;
using UnityEngine;


namespace Gamelogic.Extensions
{
	public class Optional
	{
	}

	[Serializable]
	public class Optional<T> : Optional
	{
		[SerializeField]
		bool useValue;
		
		[SerializeField]
		T value;
		
		public bool UseValue
		{
			get { return useValue; }
			set { useValue = value; }
		}
		
		public T Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}

	[Serializable]
	public class OptionalInt : Optional<int>
	{
	}

	[Serializable]
	public class OptionalFloat : Optional<float>
	{
	}

	[Serializable]
	public class OptionalString : Optional<string>
	{
	}

	[Serializable]
	public class OptionalGameObject : Optional<GameObject>
	{
	}

	[Serializable]
	public class OptionalVector2 : Optional<Vector2>
	{
	}

	[Serializable]
	public class OptionalVector3 : Optional<Vector3>
	{
	}

	[Serializable]
	public class OptionalMonoBehaviour : Optional<MonoBehaviour>
	{
	}
}
