// Stand-in for the Chartboost ad service: the ad status enum; 1 is the finished status of the Orbit callback.
public enum ChartboostAdStatus { CLOSED = 1 }
