// 每个页面共用: 把 App 传来的内容显示在 #msg, 读取参数输入框
function cuiShow(name, value) {
    var div = document.createElement('div');
    div.textContent = name + ': ' + (value === undefined ? '' : value);
    document.getElementById('msg').appendChild(div);
}
function arg() {
    return document.getElementById('arg').value;
}
function args(count) {
    var parts = arg().split(',');
    while (parts.length < count) parts.push('');
    return parts.slice(0, count - 1).concat([parts.slice(count - 1).join(',')]);
}
