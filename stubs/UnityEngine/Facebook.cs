// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service that is not rebuilt: the Graph API answers every picture with a blank 150x150 texture.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET, POST, DELETE
	}

	public interface IGraphResult
	{
		Texture2D Texture { get; }
	}

	public static class FB
	{
		class GraphResult : IGraphResult
		{
			public Texture2D Texture { get; set; }
		}

		public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
		{
			callback(new GraphResult { Texture = new Texture2D(150, 150) });
		}
	}
}
