using Torrarex.Win10.Core.Mvvm;
using Torrarex.Win10.StarClub.Helpers;
using Windows.Foundation;

namespace Torrarex.Win10.StarClub.ViewModels
{
    /// <summary>
    /// Parameters for awarding animation of star or stripes
    /// </summary>
    public class AwardAnimationViewModel : ViewModelBase
    {
        private const double FirstStepY = 150;
        private const double SecondStepY = 58;

        private Point _startPos;
        /// <summary>
        /// First point for starting star
        /// </summary>
        public Point StartPos
        {
            get
            {
                return _startPos;
            }
            set
            {
                _startPos = value;
                RaisePropertyChanged("StartPos");
            }
        }

        private Point _endPos;
        /// <summary>
        /// Last point for finish star
        /// </summary>
        public Point EndPos
        {
            get
            {
                return _endPos;
            }
            set
            {
                _endPos = value;
                RaisePropertyChanged("EndPos");
            }
        }


        private Point _firstPoint;
        /// <summary>
        /// Middle point between start and end for star's trajectory
        /// </summary>
        public Point FirstPoint
        {
            get
            {
                return _firstPoint;
            }
            set
            {
                _firstPoint = value;
                RaisePropertyChanged("FirstPoint");
            }
        }


        private Point _secondPoint;
        /// <summary>
        /// Middle point between start and end for star's trajectory
        /// </summary>
        public Point SecondPoint
        {
            get
            {
                return _secondPoint;
            }
            set
            {
                _secondPoint = value;
                RaisePropertyChanged("SecondPoint");
            }
        }

        /// <summary>
        /// Init for awarding animation of star or stripes
        /// </summary>
        /// <param name="isSimple">If true then animation will not have a trajectory </param>
        public void Init(Point startPoint, Point endPoint, AnimationType type, bool isSimple = false)
        {
            // Stripes get fixed pixel offsets and a curved path through two middle points; stars
            // keep whatever FirstPoint and SecondPoint were set before.
            if (type == AnimationType.Stripe)
            {
                StartPos = new Point(startPoint.X + 43, startPoint.Y + 43);
                EndPos = new Point(endPoint.X + 33, endPoint.Y + 48);
                CalculateMiddlePoints(startPoint, endPoint);
                return;
            }
            // A simple star flies straight from start to end, with offsets that differ from the
            // trajectory version.
            if (isSimple)
            {
                StartPos = new Point(startPoint.X + 44, startPoint.Y + 50);
                EndPos = new Point(endPoint.X + 49, endPoint.Y + 50);
            }
            else
            {
                StartPos = new Point(startPoint.X + 30, startPoint.Y + 33);
                EndPos = new Point(endPoint.X + 43, endPoint.Y + 43);                
            }
        }

        /// <summary>
        /// The method calculates the intermediate point of the star's trajectory
        /// </summary>
        private void CalculateMiddlePoints(Point startPoint, Point endPoint)
        {
            // Middle points are taken from the raw points, not the offset StartPos and EndPos.
            var distanceX = endPoint.X - startPoint.X;
            var distanceY = endPoint.Y - startPoint.Y;// the distance between the start and star's endings
            double x = startPoint.X + (distanceX) * 0.3; // X-coordinate of the first point
            // The first point sits 30% along the path and is lifted 150 up, since screen Y grows
            // downward.
            double y = startPoint.Y + (distanceY) * 0.3 - FirstStepY; // Y-coordinate of the first point           

            FirstPoint = new Point(x, y);
            x = startPoint.X + (distanceX) * 0.6; // X-coordinate of the second point
            // The second point sits 60% along and dips 58 down, giving an S-shaped arc. Example:
            // start (0,0), end (100,100) gives FirstPoint (30,-120) and SecondPoint (60,118).
            y = startPoint.Y + (distanceY) * 0.6 + SecondStepY; // Y-coordinate of the second point
            SecondPoint = new Point(x, y);            
        }
    }
}
