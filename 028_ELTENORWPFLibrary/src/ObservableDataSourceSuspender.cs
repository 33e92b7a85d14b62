/*
 * Wraps an ObservableDataSource so that updates are held off for the length of a using block. The
 * constructor calls SuspendUpdate and Dispose calls ResumeUpdate, so each wrapper pairs exactly
 * one suspend with one resume. UpdateSuspender only builds the wrapper, which gives the pattern
 * using (source.UpdateSuspender()) { ... }.
 */
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System;

namespace ELTENOR.WPFLibrary
{
    /// <summary>
    /// 这个类所提供的功能非常重要：它不允许（特别是在绑定到ItemsControl时）多次更新的情况出现。
    /// 使用ObservableDataSource.UpdateSuspender()方法来实例化它（这个操作返回ObservableDataSourceSuspender型的变量，
    /// 标注为using，以便将其放置在需要更新图表的代码块周围。这意味着集合的任何修改，
    /// 都在ObservableDataSourceSuspender变量析构后被触发。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableDataSourceSuspender<T> : IDisposable
    {
        private ObservableDataSource<T> _dataSource;

        public ObservableDataSourceSuspender(ObservableDataSource<T> dataSource)
        {
            if(dataSource == null)
            {
                throw new ArgumentNullException("dataSource");
            }
            _dataSource = dataSource;
            // Suspension starts as soon as the wrapper is built, so it should be created just
            // before the changes and disposed right after them.
            _dataSource.SuspendUpdate();
        }

        public void Dispose()
        {
            _dataSource.ResumeUpdate();
        }
    }

    /// <summary>
    /// 为ObservableDataSource类提供扩展
    /// </summary>
    public static class ObservableDataSourceSuspenderExtensions
    {
        /// <summary>
        /// 使用ObservableDataSource.UpdateSuspender()方法来实例化它（这个操作返回ObservableDataSourceSuspender型的变量，
        /// 标注为using，以便将其放置在需要更新图表的代码块周围。这意味着集合的任何修改，
        /// 都在ObservableDataSourceSuspender变量析构后被触发。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public static ObservableDataSourceSuspender<T> UpdateSuspender<T>(this ObservableDataSource<T> dataSource)
        {
            return new ObservableDataSourceSuspender<T>(dataSource);
        }
    }
}
