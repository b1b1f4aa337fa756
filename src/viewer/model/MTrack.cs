/*
 * Describes a track: id, name, length, bends, height difference, lap count and a fake timing value
 * marked for LitJson mapping, plus an image and a menu scene kept only locally. Getters and
 * setters read and write these fields directly.
 */
using System;
using LitJson;

namespace viewer.model
{
	public class MTrack
	{
		[JsonMapper.Include]
		private int id;
		
		[JsonMapper.Include]
		private string name = string.Empty;
		
		/// <summary>
		/// Stored as double, while the constructor and setLength take a float that is widened.
		/// </summary>
		[JsonMapper.Include]
		private double length;
		
		/// <summary>
		/// bends starts at 50 and fakeTiming at 40 unless set.
		/// </summary>
		[JsonMapper.Include]
		private int bends = 50;
		
		[JsonMapper.Include]
		private int heightDiff;
		
		[JsonMapper.Include]
		private int laps;
		
		[JsonMapper.Include]
		private float fakeTiming = 40;
		
		/// <summary>
		/// image and trackScene are not marked for mapping, so they come only from the constructor
		/// or setters.
		/// </summary>
		private string image = string.Empty;
		
		private MenuScenesManager.Scene trackScene;
		
		public MTrack ()
		{
		}
		
		/// <summary>
		/// heightDiff is not a parameter and stays 0; the scene defaults to gpofrome.
		/// </summary>
		public MTrack(int _id, string _name, float _length, int _bends, int _laps,
			string _image, float _fakeTiming, MenuScenesManager.Scene sc = MenuScenesManager.Scene.gpofrome)
		{
			this.id = _id;
			this.name = _name;
			this.length = _length;
			this.bends = _bends;
			this.laps = _laps;
			this.image = _image;
			this.fakeTiming = _fakeTiming;
			this.trackScene = sc;
		}
		
		public int getLaps()
		{
			return this.laps;
		}
		
		public void setLaps(int l)
		{
			this.laps = l;
		}
		
		public int getId ()
		{
			return this.id;
		}

		public void setId (int id)
		{
			this.id = id;
		}
		
		public String getName ()
		{
			return this.name;
		}
		
		public void setName (String name)
		{
			this.name = name;
		}
		
		public double getLength ()
		{
			return this.length;
		}
		
		public void setLength (float length)
		{
			this.length = length;
		}
		
		public int getBends ()
		{
			return this.bends;
		}
		
		public void setBends (int bends)
		{
			this.bends = bends;
		}
		
		public int getHeightDiff ()
		{
			return this.heightDiff;
		}
		
		public void setHeightDiff (int heightDiff)
		{
			this.heightDiff = heightDiff;
		}
		
		public String getImage()
		{
			return this.image;	
		}

		public void setImage (String image)
		{
			this.image = image;
		}
		
		public MenuScenesManager.Scene getTrackScene()
		{
			return this.trackScene;
		}
		
		public void setTrackScene (MenuScenesManager.Scene scene)
		{
			this.trackScene = scene;
		}
		
		public void setFakeTiming (float t)
		{
			this.fakeTiming = t;
		}
		
		public float getFakeTiming ()
		{
			return fakeTiming;
		}
	}
}
