/*
 * Event data pairing a scene item with the entity credited as its killer, both fixed at
 * construction.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
	public class SceneItemEventArgs : EventArgs
	{
		private SceneItem _sceneItem;
		private IEntity _killer;

		public SceneItemEventArgs(SceneItem sceneItem, IEntity killer)
		{
			_sceneItem = sceneItem;
			_killer = killer;
		}

		public SceneItem SceneItem
		{
			get { return _sceneItem; }
		}

		public IEntity Killer
		{
			get { return _killer; }
		}
	}
}
