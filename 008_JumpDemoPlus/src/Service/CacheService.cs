/*
 * Owns a HistoryCache built on the client service and keeps its Limit and TimeFilter in step with
 * the configuration. The constructor sets the current HistoryCount and a Copy() of
 * HistoryTimeFilter on the cache, then listens for changes to both; Unlink removes those listeners
 * and disposes the cache. Flush and the HistoryCache property pass callers straight through to the
 * cache.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.ViewModel;
using System.ComponentModel;

namespace JumpDemoPlus.Service
{
    public class CacheService : ELTENOR.Library.BaseService, ICacheService
    {
        private IConfigService _configService;
        private IConfig _config;
        private HistoryCache _historyCache;

        public CacheService(ELTENOR.Client.IClientService clientService, IConfigService configService)
        {
            _configService = configService;
            _config = configService.Config;
            _historyCache = new HistoryCache(clientService);
            _historyCache.Limit = (int)_config.HistoryCount;
            _historyCache.TimeFilter = _config.HistoryTimeFilter.Copy();
            _config.PropertyChanged += _config_PropertyChanged;
            _config.HistoryTimeFilter.PropertyChanged += HistoryTimeFilter_PropertyChanged;
        }

        protected override void Unlink()
        {
            _config.HistoryTimeFilter.PropertyChanged -= HistoryTimeFilter_PropertyChanged;
            _config.PropertyChanged -= _config_PropertyChanged;
            // The cache is disposed only after the listeners are gone, so no handler writes to it
            // afterwards.
            _historyCache.Dispose();
            _config = null;
            _configService = null;
        }

        private void _config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HistoryCount is cast to int for Limit; changes to any other config property are
            // ignored.
            if (e.PropertyName == nameof(IConfig.HistoryCount)) _historyCache.Limit = (int)_config.HistoryCount;
        }

        private void HistoryTimeFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the filter's Value replaces the cache's filter, again with the
            // result of a fresh Copy().
            if (e.PropertyName == "Value") _historyCache.TimeFilter = _config.HistoryTimeFilter.Copy();
        }

        public IHistoryCache HistoryCache => _historyCache;

        public void Flush()
        {
            _historyCache.Flush();
        }
    }
}
