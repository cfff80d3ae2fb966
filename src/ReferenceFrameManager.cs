/*
 * Tracks a reference frame's pose and re-expresses other poses and points relative to it. Setting
 * ReferencePosition caches an inverted Transform built from that pose, and both transforming
 * methods multiply it on the left of the incoming pose. ReferenceFramePositionChanged refreshes
 * that cache for each valid pose and marks the reference as moving for a NaN pose. While the
 * reference is moving, GetReferencedFrame returns all NaN. TrackingPoints is filled by callers and
 * is averaged and emptied by GetSmoothedPos.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ralronix.Common.Mathematics;
using Ralronix.MetrologyData.SetupData;

namespace Ralronix.IST.iGPS.PublicInterface
{
    internal class ReferenceFrameManager
    {
        private string _referenceFrameName;
        private bool _referenceMoving;
        private Transform _referencePosition;
        /// <summary>
        /// Cached inverse of the reference pose, recomputed by the ReferencePosition setter.
        /// </summary>
        private Transform _referenceTransform;

        private List<Transform> trackingPoints;
        public List<Transform> TrackingPoints { get { return trackingPoints; } }
        
        public ReferenceFrameManager()
        {
            this._referenceFrameName = "";
            // Starts as moving so that GetReferencedFrame yields NaN until a valid reference
            // position is reported.
            this._referenceMoving = true;
            this.ReferencePosition = new Transform();

            trackingPoints = new List<Transform>();
        }

        /// <summary>
        /// Averages each of the six components independently over the collected points; for
        /// example, Tx values 1 and 3 give 2. It then clears the list, so the next call averages
        /// only points added afterwards.
        /// </summary>
        public Transform GetSmoothedPos()
        {
            Transform smoothedT = new Transform();
            foreach (Transform t in trackingPoints)
            {
                smoothedT.Tx += t.Tx;
                smoothedT.Ty += t.Ty;
                smoothedT.Tz += t.Tz;
                smoothedT.Rx += t.Rx;
                smoothedT.Ry += t.Ry;
                smoothedT.Rz += t.Rz;
            }

            smoothedT.Tx /= trackingPoints.Count;
            smoothedT.Ty /= trackingPoints.Count;
            smoothedT.Tz /= trackingPoints.Count;
            smoothedT.Rx /= trackingPoints.Count;
            smoothedT.Ry /= trackingPoints.Count;
            smoothedT.Rz /= trackingPoints.Count;

            trackingPoints.Clear();

            return smoothedT;
        }

        public string ReferenceFrameName
        {
            get { return this._referenceFrameName; }
            set { this._referenceFrameName = value; }
        }

        public bool ReferenceFrameMoving
        {
            get { return this._referenceMoving; }
            set { this._referenceMoving = value; }
        }

        public Transform ReferencePosition
        {
            get { return this._referencePosition; }
            set
            {
                this._referencePosition = value;
                // Rebuilds the cached inverse from the new pose on every set, so both transforming
                // methods use the current reference.
                this._referenceTransform = new Transform(this._referencePosition.Tx, this._referencePosition.Ty, this._referencePosition.Tz, this._referencePosition.Rx, this._referencePosition.Ry, this._referencePosition.Rz, 1);
                this._referenceTransform.Invert();
            }
        }

        public Transform GetReferencedFrame(Transform position)
        {
            // Only Tx of the input pose is checked for NaN, and an all-NaN result signals that no
            // referenced pose is available.
            if (this._referenceMoving || Double.IsNaN(position.Tx))
                return new Transform(Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN, Double.NaN);
            Transform t = new Transform(position.Tx, position.Ty, position.Tz, position.Rx, position.Ry, position.Rz, 1.0);
            Transform referencedFrame = this._referenceTransform * t;
            return new Transform(referencedFrame.GetTranslation(), referencedFrame.GetRotation());
        }

        /// <summary>
        /// Transform the global coordinate (X, Y, Z) into the reference frame
        /// </summary>
        public Coordinate TransformFramePointInReferenceFrame(Transform position, Coordinate p)
        {
            Transform t = new Transform(position.Tx, position.Ty, position.Tz, position.Rx, position.Ry, position.Rz, 1.0);
            Transform referencedFrame = this._referenceTransform * t;
            return referencedFrame.Convert(p);
        }

        public void ReferenceFramePositionChanged(string frameName, Transform newPosition)
        {
            // The reference is marked as moving only when all three translation components are
            // NaN. Otherwise the pose is accepted and the cached inverse is recomputed.
            if (Double.IsNaN(newPosition.Tx) && Double.IsNaN(newPosition.Ty) && Double.IsNaN(newPosition.Tz))
            {
                this.ReferenceFrameMoving = true;
                return;
            }
            this.ReferenceFrameMoving = false;
            ReferencePosition = newPosition;
        }
    }
}
