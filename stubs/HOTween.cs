// Stand-in for HOTween (Holoville.HOTween), the tween library, written from the calls in src/. It
// really tweens: each frame that UnityEngine.Engine plays moves the named fields and properties.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only two ease kinds are defined here, whereas HOTween has many. Any ease other than
	/// EaseOutQuad plays linearly in this stub.
	/// </summary>
	public enum EaseType
	{
		Linear,
		EaseOutQuad
	}

	public class TweenParms
	{
		internal List<Tuple<string, object, bool>> props = new List<Tuple<string, object, bool>>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float delay;
		internal Action onComplete;

		// A relative value is added to the one the property has when the tween starts
		public TweenParms Prop(string propName, object endValue, bool isRelative = false)
		{
			props.Add(Tuple.Create(propName, endValue, isRelative));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			this.delay = delay;
			return this;
		}

		public TweenParms OnComplete(Action function)
		{
			onComplete = function;
			return this;
		}
	}

	public abstract class Tween
	{
		// Moves the tween on by a frame; true once it has ended
		internal abstract bool Step(float deltaTime);
	}

	public class Tweener : Tween
	{
		private object target;
		private float duration;
		private TweenParms parms;
		private float elapsed;
		private object[] from;
		private object[] to;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		internal override bool Step(float deltaTime)
		{
			elapsed += deltaTime;
			if (elapsed < parms.delay)
			{
				return false;
			}
			if (from == null)
			{
				from = parms.props.Select(p => Get(p.Item1)).ToArray();
				// In this stub a relative end value works only for Vector3, unlike HOTween, which
				// also tweens floats and other types relative to their start.
				to = parms.props.Select((p, i) => p.Item3 ? (Vector3)from[i] + (Vector3)p.Item2 : p.Item2 is PlugColor32 ? ((PlugColor32)p.Item2).endValue : p.Item2).ToArray();
			}
			float t = duration > 0 ? Math.Min(1, (elapsed - parms.delay) / duration) : 1;
			float eased = parms.ease == EaseType.EaseOutQuad ? t * (2 - t) : t;
			for (int i = 0; i < from.Length; i++)
			{
				Set(parms.props[i].Item1, Lerp(from[i], to[i], eased));
			}
			if (t < 1)
			{
				return false;
			}
			if (parms.onComplete != null)
			{
				parms.onComplete();
			}
			return true;
		}

		private object Get(string member)
		{
			Type type = target.GetType();
			return type.GetProperty(member) != null ? type.GetProperty(member).GetValue(target) : type.GetField(member).GetValue(target);
		}

		private void Set(string member, object value)
		{
			Type type = target.GetType();
			if (type.GetProperty(member) != null)
			{
				type.GetProperty(member).SetValue(target, value);
			}
			else
			{
				type.GetField(member).SetValue(target, value);
			}
		}

		/// <summary>
		/// Interpolates only Color and Vector3, so a tween of a float fails on the cast here,
		/// unlike HOTween, which tweens floats too.
		/// </summary>
		private static object Lerp(object from, object to, float t)
		{
			if (from is Color)
			{
				Color a = (Color)from;
				Color b = (Color)to;
				return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
			}
			Vector3 v = (Vector3)from;
			return v + ((Vector3)to - v) * t;
		}
	}

	// Plays its tweens one after another; an appended tween plays only here
	public class Sequence : Tween
	{
		private List<Tweener> tweens = new List<Tweener>();

		public void Append(Tweener tweener)
		{
			HOTween.running.Remove(tweener);
			tweens.Add(tweener);
		}

		public void Play()
		{
			HOTween.running.Add(this);
		}

		internal override bool Step(float deltaTime)
		{
			if (tweens[0].Step(deltaTime))
			{
				tweens.RemoveAt(0);
			}
			return tweens.Count == 0;
		}
	}

	public static class HOTween
	{
		internal static List<Tween> running = new List<Tween>();

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			running.Add(tweener);
			return tweener;
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tween tween in running.ToList())
			{
				if (tween.Step(deltaTime))
				{
					running.Remove(tween);
				}
			}
		}
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	// A colour to tween to
	public class PlugColor32
	{
		internal Color endValue;

		public PlugColor32(Color endValue)
		{
			this.endValue = endValue;
		}
	}
}
