/*
 * Keeps a pool of Cloud children scattered in a box around a randomly chosen item from
 * CentreAround and recycles them one at a time. RestockClouds adds new clouds until
 * MaxNumberOfClouds is reached and passes each one to Generate. Generate places the cloud at
 * random, retrying until its Z is not in _cloudsZIndex, then records that Z and re-sorts the
 * children by depth. On each Update, KillNextUnneeded finds the first cloud that is dead or
 * outside the camera frustum and returns it to be regenerated, while updating the Relevance of the
 * clouds it passes. CentreAround must hold at least one item before RestockClouds or Update runs,
 * because both index into it.
 */
using System;
using System.Collections.Generic;
using MiGMadness.Common;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class CloudManager : SceneItem
    {
        private CloudManagerType _cloudManagerType;
        /// <summary>
        /// Z values of the clouds placed so far, which Generate uses to give each cloud its own
        /// depth; entries are removed whenever a cloud is killed or regenerated.
        /// </summary>
        private List<float> _cloudsZIndex;

        //generation vars
        private List<SceneItem> _centreAround = new List<SceneItem>();
        private float _deadZone = 100;
        private float _depth = 40f;
        private int _maxNumberOfClouds = 10;
        /// <summary>
        /// Half-width of the placement box in X and Y around the chosen centre.
        /// </summary>
        private float _spread = 60f;
        /// <summary>
        /// Z bounds of the placement box; the box ignores the centre's own Z.
        /// </summary>
        private float _zPositionMax = 40;
        private float _zPositionMin = 1;

        public CloudManager(CloudManagerType cloudManagerType)
        {
            _cloudManagerType = cloudManagerType;
            _cloudsZIndex = new List<float>();
        }

        /// <summary>
        /// Chains to the one-argument constructor, so the Z list is created before the cap is
        /// overridden.
        /// </summary>
        public CloudManager(CloudManagerType cloudManagerType, int maxNumberOfClouds)
            : this(cloudManagerType)
        {
            _maxNumberOfClouds = maxNumberOfClouds;
        }

        public List<SceneItem> CentreAround { get { return _centreAround; } set { _centreAround = value; } }
        public CloudManagerType CloudManagerType { get { return _cloudManagerType; } set { _cloudManagerType = value; } }
        public float ZPositionMin { get { return _zPositionMin; } set { _zPositionMin = value; } }
        /// <summary>
        /// ZPositionMax reads and writes _zPositionMax, which BuildCloud uses as the far Z bound.
        /// </summary>
        public float ZPositionMax { get { return _zPositionMax; } set { _zPositionMax = value; } }
        public float Spread { get { return _spread; } set { _spread = value; } }
        public float Depth { get { return _depth; } set { _depth = value; } }
        public int MaxNumberOfClouds { get { return _maxNumberOfClouds; } set { _maxNumberOfClouds = value; } }

        /// <summary>
        /// Frees the cloud's old Z first, so that a recycled cloud may land on its previous depth
        /// again.
        /// </summary>
        public void Generate(Cloud cloud, Vector3 cloudsCentre, bool randomizeAge)
        {
            //check if this z is being used - assumes we pre-fill the clouds at game start
            //to achieve similar results

            if (_cloudsZIndex.Contains(cloud.Position.Z))
                _cloudsZIndex.Remove(cloud.Position.Z);

            bool zTaken = true;
            // Next(n) gives 0..n-1, so adding 1 yields 1..n; with n = 3 the cast receives 1, 2 or
            // 3, and the type stays fixed across the retries below.
            int r = RandomHelper.Rand.Next(Constants.CloudsTypesCount) + 1; //returns 0 - till n-1
            CloudTypes cloudType = (CloudTypes)r;      

            try
            {
                // Rebuilds the whole cloud, position, scale and age included, until its Z matches
                // no recorded one; this loop has no retry limit.
                while (zTaken)
                {
                    
                    BuildCloud(cloud, cloudType, cloudsCentre, randomizeAge);
                    zTaken = _cloudsZIndex.Contains(cloud.Position.Z);
                } 
            }
            finally
            {
                // we're setting the opacity to 0 here, rather than in the attributes values,
                // since we want to show the cloud once inside the inner sphere
                if (cloud.IsAlive)
                {
                    // Records the Z and re-sorts only when the cloud reports itself alive, and the
                    // finally block does this even if BuildCloud throws.
                    cloud.Opacity = 0;
                    _cloudsZIndex.Add(cloud.Position.Z);
                    SortCloudsByDepth();
                }
            }            
        }

        private void BuildCloud(Cloud cloud, CloudTypes cloudType, Vector3 cloudsCentre, bool randomizeAge)
        {
            // Corners of the box: with centre (10, 20, 5) and spread 60, pos1 is (-50, -40,
            // ZPositionMin) and pos2 is (70, 80, ZPositionMax).
            Vector3 pos1 = cloudsCentre;
            pos1 = pos1 - new Vector3(_spread, _spread, 0);
            pos1.Z = _zPositionMin;

            Vector3 pos2 = cloudsCentre;
            pos2 = pos2 + new Vector3(_spread,_spread,0) ;
            pos2.Z = _zPositionMax;

            Vector3 cloudPosition = RandomHelper.GetRandomVector3(pos1, pos2, false);
            // Scale X falls in 40..70 and Y in 40..55, while Z stays 1.
            Vector3 cloudScale = RandomHelper.GetRandomVector3(new Vector3(40, 40, 1), new Vector3(70, 55, 1), false); 

            BuildCloud(cloud, cloudType, cloudPosition, cloudScale, randomizeAge);
        }

        private void BuildCloud(Cloud cloud, CloudTypes cloudType, Vector3 worldPosition, Vector3 scale, bool randomizeAge)
        {
            cloud.Position = worldPosition;
            cloud.Scale = scale;
            cloud.SetCloudType(cloudType);
            cloud.Relevance = 1f;
            // NextDouble lies in [0, 1), so the ageing rate lies in [0, 0.025) per second.
            cloud.AgePerSecond = (float)RandomHelper.Rand.NextDouble() / 40.0f;
            // Prefilled clouds can start partway through their life, but recycled clouds always
            // start at age 0.
            if (randomizeAge)
                cloud.AgeFraction = (float)RandomHelper.Rand.NextDouble();
            else 
                cloud.AgeFraction = 0;           
        }
        
        public override void Render()
        {     
            base.Render();
        }

        public override void Update(GameTime gameTime)
        {
            // The orientation matrix is refreshed before base.Update runs each frame.
            OrientationMatrix = CalcOrientationMatrix();
            
            base.Update(gameTime);

            // Note: we cant use the creation one, as the cloud was  not actually deleted from the list
            int randomIndex = RandomHelper.GetRandomInt(0, _centreAround.Count);
            // A new centre is drawn every frame, so regenerated clouds follow a different
            // CentreAround item each time.
            Vector3 cloudsCentre = _centreAround[randomIndex].Position;
            Cloud deadCloud = KillNextUnneeded(cloudsCentre);

            if (deadCloud != null)
                Generate(deadCloud, cloudsCentre, false);            
        }

        /// <summary>
        /// Scans the children in their current order, which is descending Z after any Generate. It
        /// stops at the first cloud that is dead or outside the frustum, marks it dead, frees its Z
        /// and returns it. Clouds after that one keep their old Relevance this frame, and null is
        /// returned when every cloud is alive and visible.
        /// </summary>
        private Cloud KillNextUnneeded(Vector3 cloudsCentre)
        {
            Cloud cloudToBeKilled = null;
            if (Count > 0)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Every child is treated as a Cloud, and a child of another type yields null
                    // here.
                    Cloud cloud = this[i] as Cloud;
                    bool killCloud = true;
                    if (!cloud.IsAlive)
                    {
                        killCloud = false;
                    }
                    else
                    {
                        // Here true means the cloud is visible and is kept; false selects it for
                        // recycling.
                        killCloud = MiGMadnessGame.PlayerManager.Camera.BoundingFrustrum.Intersects(cloud.BoundingSphere);
                    }
                  
                    if (!killCloud)
                    {
                        cloud.IsAlive = false;
                        _cloudsZIndex.Remove(cloud.Position.Z);
                        cloudToBeKilled = cloud;
                        break;
                    }
                    else
                    {
                        var dis = cloudsCentre - cloud.Position;
                        // Distance is clamped to 0..75, so Relevance goes linearly from 1 at the
                        // centre to 0 at 75 or beyond: a distance of 30 gives 1 - 30/75 = 0.6.
                        float ld = MathHelper.Clamp(Math.Abs(dis.Length()), 0, 75);
                        cloud.Relevance = MathHelper.Lerp(0, 1f, 1f - (ld / 75f));
                    }            
                }
            }

            return cloudToBeKilled;
        }

        //spawn more clouds if we need to
        public void RestockClouds(bool randomizeAges) 
        {
            // Nothing is spawned when Count is already at or above the cap.
            int numberOfCloudsToSpawn = _maxNumberOfClouds - this.Count;
            if (numberOfCloudsToSpawn>0)
            {
                for (int i = 0; i < numberOfCloudsToSpawn; i++)
                {
                    // The cloud is added as dead before Generate, so it is already a child when
                    // Generate sorts the list, and each one gets its own random centre.
                    Cloud newCloud = new Cloud();
                    newCloud.IsAlive = false;
                    Add(newCloud);                    
                    int randomIndex = RandomHelper.GetRandomInt(0, _centreAround.Count);
                    Vector3 cloudsCentre = _centreAround[randomIndex].Position;
                    Generate(newCloud, cloudsCentre, randomizeAges);
                }
            }                
        }

        /// <summary>
        /// Orders the children from highest Z to lowest.
        /// </summary>
        private void SortCloudsByDepth()
        {
            SceneItemDepthComparer comparer = new SceneItemDepthComparer();
            Sort(comparer);
        }

        /// <summary>
        /// Orders the children from farthest to nearest relative to the camera's position at the
        /// time of the call.
        /// </summary>
        private void SortCloudsByCameraDistance(Camera camera)
        {
            SceneItemDepthCamComparer comparer = new SceneItemDepthCamComparer(camera.Position);
            Sort(comparer);
        }

        // Loads all the assets for this object
        public override void LoadContent()
        {
            // Base content loads first, then each child loads its own.
            base.LoadContent();

            for (int i = 0; i < this.Count; i++)
            {
                SceneItem item = this[i];
                item.LoadContent();
            }
        }

    }
}
