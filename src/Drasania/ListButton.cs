/*
 * Runs the Action given to Init whenever clicked; Init must come first.
 */
using System;
using UnityEngine;

namespace DrasaNia
{
	public class ListButton : GameBehaviour
	{
	    private Action onClick;

		public void Init(Action onClick)
		{
			this.onClick = onClick;
		}

		public void OnClick()
		{
		    onClick();
		}
	}
}
